namespace DorviNex
{
    /// <summary>
    /// Ordered from soft to hard: the harder side breaks the softer one. Soft is 0 and the default.
    /// </summary>
    public enum BarrierHardnessType
    {
        Soft,
        Normal,
        Concrete,
        UnBreakable,
    }
}
