namespace DorviNex
{
    /// <summary>
    /// Colour pair of the shared background. Default is 0.
    /// </summary>
    public enum BackType
    {
        Default,
        Cloth,
    }
}
