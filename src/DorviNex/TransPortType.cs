/*
 * Two transport kinds, HyperspaceJump as 0 and Elevator as 1.
 */
namespace DorviNex
{
    public enum TransPortType
    {
        HyperspaceJump,
        Elevator
    }
}
