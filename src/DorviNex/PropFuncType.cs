/*
 * Prop function kinds, with a sentinel below the real entries.
 */
namespace DorviNex
{
    public enum PropFuncType
    {
        /// <summary>
        /// None is -1, so ReverseRotateDir takes the value 0.
        /// </summary>
        None = -1,
        ReverseRotateDir,
    }
}
