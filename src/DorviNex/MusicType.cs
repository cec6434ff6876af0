/*
 * Three music selections, numbered 0 to 2; UI is the default.
 */
namespace DorviNex
{
    public enum MusicType
    {
        UI,
        Chapter1To2,
        Chapter3To4
    }
}
