using System;
using WELREREN;

/// <summary>
/// References of an account card in the multiple-logins popup, set in the inspector.
/// </summary>
[Serializable]
public class UserAccountSelectUIModel
{
    public ProfileImage _profileImage;
    public CoinsCounter _coinsCounter;
    public WELRERENText _avgScoreText;
}
