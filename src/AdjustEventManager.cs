/*
 * Sends analytics events to Adjust in two ways: through the Adjust SDK with shared partner
 * parameters attached, and as server-to-server GET requests built from a tracker URL. Each SDK
 * event pairs an event token constant with a readable NAME_ constant, and both are passed together
 * to FireAdjustEvent. FireRetentionEvents chooses a day-based event from the days since install
 * and uses PlayerPrefs flags so each of the day 1–3 events is sent once per device. In staging or
 * dev environments, "_st" is added to event names and campaign names.
 */
using System.Text;
using com.adjust.sdk;
using UnityEngine;

public class AdjustEventManager
{
    /// <summary>
    /// Base of the server-to-server URL; GetUrlForAdjustTracking appends the tracker and then the
    /// query string.
    /// </summary>
    private const string ADJUST_URL = "https://s2s.adjust.com/";

    // Login event tokens
    public const string LOGIN_SCREEN_VIEW = "l6zk78";
    public const string FB_LOGIN = "riqiuf";
    public const string GUEST_LOGIN = "73hljd";
    public const string LOGIN_SUCCESSFULL = "sghrq5";

    // FTUE Event Tokens
    public const string FTUE_START = "gmdaac";
    public const string FTUE_END = "so2fge";

    /// <summary>
    /// Tokens for game-completion milestones; each is paired with the matching NAME_ constant below
    /// when fired.
    /// </summary>
    public const string FIRST_GAME_COMPLETE = "4zec9j";
    public const string SECOND_GAME_COMPLETE = "czerem";
    public const string THIRD_GAME_COMPLETE = "g2ffhb";
    public const string FOURTH_GAME_COMPLETE = "npup6t";
    public const string FIFTH_GAME_COMPLETE = "n26exp";
    public const string TENTH_GAME_COMPLETE = "kfzpq2";
    public const string FIFTEENTH_GAME_COMPLETE = "md47t5";
    public const string TWENTIETH_GAME_COMPLETE = "141ntv";
    public const string THIRTIETH_GAME_COMPLETE = "xw4tjz";

    public const string SWAP_USED = "17do5j";
    public const string FIRST_TURN_PLAY = "4t2kdb";
    public const string THIRD_TURN_PLAY = "qdsp4z";
    public const string FIFTH_TURN_PLAY = "2ikq5t";
    public const string TENTH_TURN_PLAY = "1fb04z";
    public const string TWENTIETH_TURN_PLAY = "tpwm1o";

    public const string RETURNING_ON_D1 = "dseftm";
    public const string RETURNING_ON_D2 = "c9zhpw";
    public const string RETURNING_ON_D3 = "ftvjw4";

    public const string PURCHASE_START = "hailzn";
    public const string PURCHASE_COMPLETE = "u8vzia";

    public const string DEEP_LINK_SHARE_TRACKER = "bt4yfly";
    public const string CUSTOM_INSTALL = "81e1hu";
    public const string PURCHASE_FAIL = "rb2m9o";
    public const string PURCHASE_NOT_VERIFIED = "hh51y2";
    public const string PURCHASE_UNKNOWN = "lweuy2";

    /// <summary>
    /// Readable names sent as the eventName partner parameter; the three returning_on names are
    /// also the PlayerPrefs keys that record which retention events were already sent.
    /// </summary>
    public const string NAME_LOGIN_SCREEN_VIEW = "login_screen_view";
    public const string NAME_FB_LOGIN = "fb_login";
    public const string NAME_GUEST_LOGIN = "guest_login";
    public const string NAME_LOGIN_SUCCESSFULL = "login_successfull";
    public const string NAME_FTUE_START = "ftue_start";
    public const string NAME_FTUE_END = "ftue_end";
    public const string NAME_FIRST_GAME_COMPLETE = "game_complete_1";
    public const string NAME_SECOND_GAME_COMPLETE = "game_complete_2";
    public const string NAME_THIRD_GAME_COMPLETE = "game_complete_3";
    public const string NAME_FOURTH_GAME_COMPLETE = "game_complete_4";
    public const string NAME_FIFTH_GAME_COMPLETE = "game_complete_5";
    public const string NAME_TENTH_GAME_COMPLETE = "game_complete_10";
    public const string NAME_FIFTEENTH_GAME_COMPLETE = "game_complete_15";
    public const string NAME_TWENTIETH_GAME_COMPLETE = "game_complete_20";
    public const string NAME_THIRTIETH_GAME_COMPLETE = "game_complete_30";
    public const string NAME_SWAP_USED = "swap_used";
    public const string NAME_FIRST_TURN_PLAY = "first_turn_play";
    public const string NAME_THIRD_TURN_PLAY = "third_turn_play";
    public const string NAME_FIFTH_TURN_PLAY = "fifth_turn_play";
    public const string NAME_TENTH_TURN_PLAY = "tenth_turn_play";
    public const string NAME_TWENTIETH_TURN_PLAY = "twentieth_turn_play";
    public const string NAME_RETURNING_ON_D1 = "returning_on_d1";
    public const string NAME_RETURINING_ON_D2 = "returning_on_d2";
    public const string NAME_RETURNING_ON_D3 = "returning_on_d3";
    public const string NAME_PURCHASE_START = "purchase_start";
    public const string NAME_PURCHASE_COMPLETE = "purchase_complete";
    public const string NAME_CUSTOM_INSTALL = "custom_install";
    public const string NAME_PURCHASE_FAILED = "purchase_failed";
    public const string NAME_PURCHASE_NOT_VERIFIED = "purchase_not_verified";
    public const string NAME_PURCHASE_UNKNOWN = "purchase_unknown";

    public const string DEEP_LINK_HOME_SCREEN_TRACKER = "home_screen";
    public const string DEEP_LINK_CREATE_SCREEN_TRACKER = "create_screen";
    public const string DEEP_LINK_FRIENDS_SCREEN_TRACKER = "friends_screen";
    public const string DEEP_LINK_GAMEOVER_SCREEN_TRACKER = "gameover_screen";
    public const string DEEP_LINK_LEADERBOARD_SCREEN_TRACKER = "leaderboard_screen";
    public const string DEEP_LINK_QUEST_CENTER_SCREEN_TRACKER = "questcenter_screen";
    public const string DEEP_LINK_DICTIONARY = "dicitionary";
    public const string DEEP_LINK_DBH = "dbh";


    /// <summary>
    /// When a prebuilt adjustEvent is passed, the caller can attach its own parameters first, and
    /// eventToken is then not read; otherwise a new event is made from the token.
    /// </summary>
    public static void FireAdjustEvent(string eventToken, string eventName, AdjustEvent adjustEvent = null)
    {
        if (adjustEvent == null)
        {
            adjustEvent = new AdjustEvent(eventToken);
        }

        // Every event carries the same four partner parameters: the user's tracking id, a fixed
        // gid of 20, the tracking client and the build version code.
        adjustEvent.addPartnerParameter("refid", UserWrapper.Instance.TrackingId);
        adjustEvent.addPartnerParameter("gid", "20");
        adjustEvent.addPartnerParameter("cli", $"{PSUtil.GetTrackingClient()}");
        var versionCode = Util.GetVersionCode();
        adjustEvent.addPartnerParameter("b", $"{versionCode}");
        
        // Staging and dev names get the suffix, e.g. "ftue_start" becomes "ftue_start_st".
        if (PSUtil.IsStagingOrDevEnvironment())
        {
            eventName = string.Concat(eventName, "_st");
        }
        // Outside staging or dev, a null name means no eventName parameter; inside them,
        // string.Concat treats null as empty, so the parameter becomes "_st".
        if (eventName != null)
        {
            adjustEvent.addPartnerParameter("eventName", eventName);
        }
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// Sends at most one retention event per call, and nothing at all until the user has a SyncId.
    /// </summary>
    public static void FireRetentionEvents()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }
        
        // Only 1, 2 and 3 map to events; day 0, later days or any other value fall to the default
        // branch, which only logs a warning.
        var daysPlayed = Game.GameInstance.CalculateDaysSinceInstall();

        switch (daysPlayed)
        {
            case 1:
                // The flag key is the event's own name; Save writes it at once, so a later launch
                // on the same day finds the key and does not send the event again.
                if (!PlayerPrefs.HasKey(NAME_RETURNING_ON_D1))
                {
                    FireAdjustEvent(RETURNING_ON_D1, NAME_RETURNING_ON_D1);

                    PlayerPrefs.SetInt(NAME_RETURNING_ON_D1, 1);
                    PlayerPrefs.Save();
                }
                break;
            case 2:
                if (!PlayerPrefs.HasKey(NAME_RETURINING_ON_D2))
                {
                    FireAdjustEvent(RETURNING_ON_D2, NAME_RETURINING_ON_D2);

                    PlayerPrefs.SetInt(NAME_RETURINING_ON_D2, 1);
                    PlayerPrefs.Save();
                }
                break;
            case 3:
                if (!PlayerPrefs.HasKey(NAME_RETURNING_ON_D3))
                {
                    FireAdjustEvent(RETURNING_ON_D3, NAME_RETURNING_ON_D3);

                    PlayerPrefs.SetInt(NAME_RETURNING_ON_D3, 1);
                    PlayerPrefs.Save();
                }
                break;
            default:
                Debug.LogWarning("Alex ne event nahi diya");
                break;
        }
    }

    /// <summary>
    /// The request runs through the shared connection, and its response only reaches the logging
    /// callback below.
    /// </summary>
    public static void SendAdjustServerEvent(string trackId, string campaignName = "")
    {
        ConnectionWrapper.Conn.SendGetRequest(GetUrlForAdjustTracking(trackId, campaignName), OnSucessfullSeverEventFired);
    }

    private static string GetUrlForAdjustTracking(string trackId,string campaingName)
    {
        var advertiserId = UserWrapper.Instance.AdvertiserId;
        var builder = new StringBuilder();
        builder.Append(ADJUST_URL);
        builder.Append(trackId + "?");
        builder.Append("campaign=");
        builder.Append(campaingName);
        // "_st" is appended to the campaign name only in staging or dev environments.
        var isDevOrStagingEnvironment = PSUtil.IsStagingOrDevEnvironment();
        if (isDevOrStagingEnvironment)
        {
            builder.Append("_st");
        }
        // On any platform other than Android or iOS no key is appended, so the advertiser id is
        // joined straight onto the campaign value.
        switch (PSUtil.GetPlatform())
        {
            case PSUtil.GenericGamePlatform.PSPlatformAndroid:
                builder.Append("&gps_adid=");
                break;
            case PSUtil.GenericGamePlatform.PSPlatformIOS:
                builder.Append("&idfa=");
                break;
        }
        builder.Append(advertiserId);
        builder.Append("&s2s=1");
        return builder.ToString();
    }

    /// <summary>
    /// Receives the raw server response and only logs it.
    /// </summary>
    private static void OnSucessfullSeverEventFired(string response)
    {
        Debug.Log("Adjust Tracking Status : " + response);
    }
}
