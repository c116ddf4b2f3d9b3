/// <summary>
/// What a best match card shows: the opponent, whether it is a real player or a bot, and the
/// subtitle picked for the card.
/// </summary>
public class BestMatchCardDataStruct
{
    public ProfileData ProfileData;
    public BestMatchCardType BestMatchCardType;
    public string TitleTag;

    public BestMatchCardDataStruct(ProfileData profileData, BestMatchCardType bestMatchCardType, string titleTag)
    {
        ProfileData = profileData;
        BestMatchCardType = bestMatchCardType;
        TitleTag = titleTag;
    }
}
