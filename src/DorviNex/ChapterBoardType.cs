/*
 * Names four chapter board states, numbered 0 to 3 in declaration order.
 */
namespace DorviNex
{
    public enum ChapterBoardType
    {
        Enable,
        Disable,
        WaitToUnlock,
        WaitForStar,
    }
}
