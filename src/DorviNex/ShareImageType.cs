/*
 * Three share image kinds, numbered 0 to 2 in order.
 */
namespace DorviNex
{
    public enum ShareImageType
    {
        LevelComplete,
        ChapterComplete,
        Character,
    }
}
