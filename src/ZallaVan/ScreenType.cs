namespace ZallaVan
{
    /// <summary>
    /// Named by an alias in HomeScreenV2, which takes nothing from it.
    /// </summary>
    public static class ScreenType
    {
    }
}
