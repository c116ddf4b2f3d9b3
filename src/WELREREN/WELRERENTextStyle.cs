namespace WELREREN
{
    /// <summary>
    /// Font weight of a themed text; with the text type it picks the font file.
    /// </summary>
    public enum WELRERENTextStyle
    {
        Default,
        ExtraBold,
        Bold,
        Medium,
        Regular
    }
}
