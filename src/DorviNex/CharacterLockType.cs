/*
 * Names three character lock kinds, implicitly numbered 0, 1 and 2.
 */
namespace DorviNex
{
    public enum CharacterLockType
    {
        StarOrMoney,
        Share,
        Follow,
    }
}
