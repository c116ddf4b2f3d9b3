/*
 * Fills a friend row from the profile that ProfileManager returns for a ref id, showing the first
 * name, the picture and a last-played status. A missing profile or one without a name removes the
 * row. Init must run before PlayClicked, because the play tap starts a real game with the profile
 * and ref id that Init stored. GetPlayerLastPlayedText sorts the time since the profile's last
 * sync into online, minutes, hours, yesterday, some days or over a week.
 */
using System.Text;
using UnityEngine;

public class FriendPanel : MonoBehaviour
{
    [SerializeField] private WELREREN.WELRERENText name = null;
    [SerializeField] private WELREREN.WELRERENText status = null;
    [SerializeField] private ProfileImage playerImage = null;

    private ProfileData _profileData;
    /// <summary>
    /// Taken from the profile's own RefId, not from the argument, and only when the profile has a
    /// name; otherwise it keeps its earlier value.
    /// </summary>
    private string refId;

    public void Init(string refId)
    {
        _profileData = ProfileManager.profileManager.GetProfile(refId, false);
        if (_profileData != null && !string.IsNullOrEmpty(_profileData.Name))
        {
            name.text = Util.GetFirstName(_profileData.Name);
            this.refId = _profileData.RefId;

            playerImage.Setup(_profileData, false);
            status.text = GetPlayerLastPlayedText(_profileData.LastSync);
            gameObject.SetActive(true);
        }
        else
        {
            // Deactivating first hides the row at once, since Destroy only takes effect at the end
            // of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    public void PlayClicked()
    {
        if (MultiplayerGameDataManager.instance != null)
        {
            string source = "fb_friend";
            string track_p = "friends";
            // The friend type goes in as the last tracking argument of the new game.
            string botType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(refId);
            MultiPlayerGame.CreateNewGame(_profileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE,
                true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault,
                false, false, source, track_p, botType);
        }
    }

    /// <summary>
    /// A lastPlayed of 0 reads as played today; later checks overwrite earlier strings, so the last
    /// match wins.
    /// </summary>
    private string GetPlayerLastPlayedText(long lastPlayed)
    {
        var finalString = new StringBuilder("");

        var result = Util.GetTimeSpan(lastPlayed);
        // The span is cut to whole seconds. Days, Hours and Minutes below are components of the
        // same span, not totals.
        var timeSpanInSeconds = (int)result.TotalSeconds;
        
        if (lastPlayed == 0)
        {
            //played today
            finalString = new StringBuilder("Played today!");
        }
        else
        {
            // Seconds past the online window; below zero means within
            // RuntimeWrapper.OnlineInterval minutes.
            int ifOnlineInSeconds = timeSpanInSeconds - RuntimeWrapper.OnlineInterval * 60;
            //Is online
            if (ifOnlineInSeconds < 0)
            {
                // When offline, a friend inside the online window shows as played a minute ago
                // instead of online.
                if (!UIController.instance.CheckForInternet(false))
                    finalString = new StringBuilder("Played 1 minute ago!");
                else
                    finalString = new StringBuilder("Online Now!");
            }

            // Reached only when past the online window.
            else if (result.Days == 0)
            {
                //played today
                if (timeSpanInSeconds < 60 * 60)
                {
                    //played withtin last hour
                    int timeInMinutes = result.Minutes;
                    // Zero minutes also shows as 1 minute.
                    if (timeInMinutes <= 1)
                    {
                        finalString = new StringBuilder("Played 1 minute ago!");
                    }
                    else
                    {
                        // Example: a span of 600 s that is past the online window has Minutes 10,
                        // which gives "Played 10 minutes ago!".
                        finalString = new StringBuilder("Played %MINUTES% minutes ago!");
                        finalString.Replace("%MINUTES%", timeInMinutes.ToString());
                    }
                }
                else
                {
                    // Example: a span of 3 h 20 m has Hours 3, which gives "Played 3 hours ago!".
                    int timeInHour = result.Hours;
                    // Zero or one hour both show as 1 hour.
                    if (timeInHour <= 1)
                    {
                        finalString = new StringBuilder("Played 1 hour ago!");
                    }
                    else
                    {
                        finalString = new StringBuilder("Played %HOURS% hours ago!");
                        finalString.Replace("%HOURS%", timeInHour.ToString());
                    }
                }
            }
            else if (result.Days < 2)
            {
                // Days of 1 covers 24 up to 48 hours.
                finalString = new StringBuilder("Played yesterday!");
            }
            else if (result.Days < 7)
            {
                finalString = new StringBuilder("Played %DAYS% days ago!");
                finalString.Replace("%DAYS%", result.Days.ToString());
            }
            else
            {
                // Reached for a Days value of 7 or more.
                finalString = new StringBuilder("Played over a week ago!");
            }
        }

        return finalString.ToString();
    }
}
