/*
 * Two energy bar placements; TopCenter is 0 and thus the default.
 */
namespace DorviNex
{
    public enum EnergyBarType
    {
        TopCenter,
        TopRight
    }
}
