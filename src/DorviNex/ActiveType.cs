namespace DorviNex
{
    /// <summary>
    /// What starts a mover, emitter or animator. Auto is 0 and the default.
    /// </summary>
    public enum ActiveType
    {
        Auto,
        BySwitch,
        ByProp,
        ByZombie,
        // Started by another class
        BySpecialAI,
    }
}
