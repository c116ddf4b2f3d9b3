/*
 * Fills one row of text fields from a ProfileData, plus the bucket name that the given
 * RandomPlayersDataManager reports for that profile's RefId.
 */
using WELREREN;
using UnityEngine;

public class DebugBestMatchPanel : MonoBehaviour
{
    [SerializeField]
    private WELRERENText syncid;
    [SerializeField]
    private WELRERENText FbId;
    [SerializeField]
    private WELRERENText Name;
    [SerializeField]
    private WELRERENText TotalWins;
    [SerializeField]
    private WELRERENText TotalLosses;
    [SerializeField]
    private WELRERENText bucketPulledFrom;
    [SerializeField]
    private WELRERENText OnlineStatus;
    [SerializeField]
    private WELRERENText AvgGameScore;

    public void Init(ProfileData profile, RandomPlayersDataManager bmManager)
    {
        syncid.text = profile.RefId;
        FbId.text = profile.FbId;
        Name.text = profile.Name;
        TotalWins.text = profile.TotalWins.ToString();
        TotalLosses.text = profile.TotalLosses.ToString();
        AvgGameScore.text = profile.AvgGameScore.ToString();
        // LastSync is a timestamp converted to a date, and it is shown only for real players.
        var dt = PSUtil.ConvertTimestampToDateTime(profile.LastSync);

        if (profile.IsBot)
        {
            OnlineStatus.text = profile.IsOnline().ToString();
        } else
        {
            // The bool concatenates as True or False, so a real player's status reads like "True :
            // " followed by the last sync date and time.
            OnlineStatus.text = profile.IsOnline() + " : " + dt.ToString();
        }
            bucketPulledFrom.text = bmManager.GetBucketNameProfileBelongsTo(profile.RefId);
    }

}
