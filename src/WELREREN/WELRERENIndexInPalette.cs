namespace WELREREN
{
    /// <summary>
    /// Position of a colour inside its palette: _1 is the first entry. The longest palette of the
    /// theme has 40 entries.
    /// </summary>
    public enum WELRERENIndexInPalette
    {
        _1 = 0,
        _2 = 1,
        _3 = 2,
        _4 = 3,
        _5 = 4,
        _6 = 5,
        _7 = 6,
        _8 = 7,
        _9 = 8,
        _10 = 9,
        _11 = 10,
        _12 = 11,
        _13 = 12,
        _14 = 13,
        _15 = 14,
        _16 = 15,
        _17 = 16,
        _18 = 17,
        _19 = 18,
        _20 = 19,
        _21 = 20,
        _22 = 21,
        _23 = 22,
        _24 = 23,
        _25 = 24,
        _26 = 25,
        _27 = 26,
        _28 = 27,
        _29 = 28,
        _30 = 29,
        _31 = 30,
        _32 = 31,
        _33 = 32,
        _34 = 33,
        _35 = 34,
        _36 = 35,
        _37 = 36,
        _38 = 37,
        _39 = 38,
        _40 = 39
    }
}
