// Stand-in for I2 Localization (I2.Loc): the game imports the namespace and uses nothing from it.

namespace I2.Loc
{
    /// <summary>The localization manager (the game imports the namespace; nothing in it is used).</summary>
    public static class LocalizationManager
    {
    }
}
