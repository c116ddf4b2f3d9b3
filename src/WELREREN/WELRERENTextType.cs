namespace WELREREN
{
    /// <summary>
    /// Text size class of a themed text; each has a font size in WELRERENTheme.
    /// </summary>
    public enum WELRERENTextType
    {
        H1,
        H2,
        H3,
        H4,
        Body1,
        Body2,
        Body3,
        Text1,
        Text2,
        Gratification,
        HeadingBig3,
        H2_5,
        HeadingBig1,
        HeadingBig2
    }
}
