/*
 * Seven game status values, numbered 0 to 6; WAITING_FOR_START is the default.
 */
namespace DorviNex
{
    public enum GameStatusType
    {
        WAITING_FOR_START,
        TAP_FOR_START,
        STARTED,
        IN_REVIVE,
        GAME_OVER,
        GAME_WIN,
        PAUSE,
    }
}
