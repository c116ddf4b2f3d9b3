namespace WELREREN
{
    /// <summary>
    /// Palette of the theme; the value is the palette's position in the theme's palette list.
    /// Position 8 holds the gold tones, which no element names.
    /// </summary>
    public enum WELRERENColorType
    {
        Primary = 0,
        Secondary = 1,
        Neutrals = 2,
        Green = 3,
        Accent_Pink = 4,
        Accent_Purple = 5,
        Accent_DeepBlue = 6,
        Accent_Blue = 7,
        Miscellaneous = 9
    }
}
