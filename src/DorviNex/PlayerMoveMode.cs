/*
 * Two movement modes; Linear is 0, the default value.
 */
namespace DorviNex
{
    public enum PlayerMoveMode
    {
        Linear,
        Grid,
    }
}
