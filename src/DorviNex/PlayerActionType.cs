/*
 * Two player actions, Move as 0 and Climb as 1.
 */
namespace DorviNex
{
    public enum PlayerActionType
    {
        Move,
        Climb
    }
}
