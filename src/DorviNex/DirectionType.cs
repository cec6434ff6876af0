/*
 * Five direction values; None is 0, the default for an unset field.
 */
namespace DorviNex
{
    public enum DirectionType
    {
        None,
        Forward,
        Backward,
        Left,
        Right
    }
}
