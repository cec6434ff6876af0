/*
 * Sound effects with explicit numbers, leaving 3 and 6 unnamed.
 */
namespace DorviNex
{
    public enum SoundType
    {
        /// <summary>
        /// None is 9999, so default(SoundType) is BtnClick, not None.
        /// </summary>
        None = 9999,
        BtnClick = 0,
        MenuSwitch,
        Death,
        /// <summary>
        /// Revive is pinned to 4; Victory follows as 5.
        /// </summary>
        Revive = 4,
        Victory,
        /// <summary>
        /// Bounce is pinned to 7; later entries count up from it, ending at RustBoard = 37.
        /// </summary>
        Bounce = 7,
        LadderIn,
        LadderOut,
        ProtalIn,
        ProtalOut,
        PickUpRose,
        SwitchOpen,
        Honk,
        Dog,
        SavePoint,
        DrinkBeer,
        Siren,
        DrowningDeath,
        Star1,
        Star2,
        Star3,
        ClearBeer,
        TrunAround,
        EnterBulletTime,
        ExitBulletTime,
        Tick,
        OldMovie,
        EnergySend,
        EnergyRecived,
        ChapterComplete,
        ChapterUnlock,
        ClothesGift,
        ClothesGiftOpen,
        DogShort,
        HorkShort,
        RustBoard
    }
}
