/*
 * Seventeen UI window identifiers, numbered 0 to 16 in declaration order.
 */
namespace DorviNex
{
    public enum UIWindow
    {
        /// <summary>
        /// Empty is 0, so an unset UIWindow equals Empty.
        /// </summary>
        Empty,
        ComingSoon,
        Payment,
        NewCloth,
        Loading,
        Tutorial,
        Rate,
        NotificationBar,
        Promotion,
        ChapterPassed,
        Staff,
        Gift,
        CompleteGame,
        ChapterLackStar,
        NewClothLackStar,
        EnergyCharge,
        Share
    }
}
