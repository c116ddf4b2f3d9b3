namespace GameEnums
{
    /// <summary>
    /// Holder of tile constants imported with `using static`; the code takes nothing from it.
    /// </summary>
    public static class GUITileEnum
    {
    }
}
