/*
 * Two player death kinds; Explosion is 0 and therefore the default.
 */
namespace DorviNex
{
    public enum PlayerDeadType
    {
        Explosion,
        Drop
    }
}
