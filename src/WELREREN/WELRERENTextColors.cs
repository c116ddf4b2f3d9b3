namespace WELREREN
{
    /// <summary>
    /// Colour of a themed text: the theme's base colours, black or white at an opacity level, or
    /// the error colour.
    /// </summary>
    public enum WELRERENTextColors
    {
        Primary,
        Secondary,
        BlackMax,
        BlackMed,
        BlackMin,
        WhiteMax,
        WhiteMed,
        WhiteMin,
        Error
    }
}
