/*
 * Four story entry points; None is 0 and the default.
 */
namespace DorviNex
{
    public enum StoryEnterType
    {
        None,
        Movie,
        BeforeLevel,
        AfterLevel
    }
}
