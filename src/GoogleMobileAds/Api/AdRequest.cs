/*
 * Enums for ad targeting by gender and for the screen edge or corner where a banner is placed.
 */
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {

        Unknown = 0,

        Male = 1,

        Female = 2
    }

    public enum AdPosition
    {

        Top = 0,

        Bottom = 1,

        TopLeft = 2,

        TopRight = 3,

        BottomLeft = 4,

        BottomRight = 5

    }
}
