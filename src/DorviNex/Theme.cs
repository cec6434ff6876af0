/*
 * A single theme value, Normal, which is 0 and the default.
 */
namespace DorviNex
{
    public enum Theme
    {
        Normal,
    }
}
