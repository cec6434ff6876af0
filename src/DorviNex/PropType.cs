/*
 * Two prop categories, StorageAble as 0 and Functional as 1.
 */
namespace DorviNex
{
    public enum PropType
    {
        StorageAble,
        Functional,
    }
}
