/*
 * Serializable bundle of a profile image and four text fields showing a player's stats.
 */
using System;

[Serializable]
public struct PlayerInfoStruct
{
    public ProfileImage profileImage;
    public WELREREN.WELRERENText name;
    public WELREREN.WELRERENText wins;
    public WELREREN.WELRERENText avgWordScore;
    public WELREREN.WELRERENText avgGameScore;
}
