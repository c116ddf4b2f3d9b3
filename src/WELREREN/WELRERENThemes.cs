namespace WELREREN
{
    /// <summary>
    /// The themes the theme engine can apply.
    /// </summary>
    public enum WELRERENThemes
    {
        ThemeWOCurrent
    }
}
