/*
 * Three level states; Disable is 0, so an unset value reads as Disable.
 */
namespace DorviNex
{
    public enum LevelType
    {
        Disable,
        Wait,
        Passed,
    }
}
