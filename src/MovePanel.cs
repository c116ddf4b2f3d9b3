using System;
using UnityEngine;

/// <summary>
/// Base of the game panels in the home screen lists and the more-games popup. Init takes what the
/// panel is for as args[0]: a MultiPlayerGame, a Motd or a ProfileData; with args[0] null, args[1]
/// may name the panel type. The subclass fills its own UI in InitPanel and handles the click in
/// OnPanelButtonClicked.
/// </summary>
public abstract class MovePanel : MonoBehaviour
{
    [Serializable]
    public class MovePanelObjects
    {
        public ProfileImage profileImage;
        public GameObject borderLine;
        public GameObject chatIcon;
    }

    [Space]
    [Header("MOVE PANEL REFERENCES")]
    [SerializeField] protected MovePanelObjects movePanelObjects;
    // The kind this prefab shows; a game or Motd passed to Init decides it when it can.
    [SerializeField] protected MovePanelType movePanelType = MovePanelType.None;

    protected MultiPlayerGame _mpGame;
    protected ProfileData _oppProfileData;
    protected Motd _motd;
    protected TimeSpan _timeSpan;
    private int _panelNumber;

    public int PanelNumber
    {
        get { return _panelNumber; }
        set { _panelNumber = value; }
    }

    public MultiPlayerGame MpGame
    {
        get { return _mpGame; }
    }

    public ProfileData OppProfileData
    {
        get { return _oppProfileData; }
    }

    public Motd Motd
    {
        get { return _motd; }
    }

    public MovePanelType MovePanelType
    {
        get { return movePanelType; }
    }

    protected virtual void Awake()
    {
        if (movePanelObjects != null && movePanelObjects.chatIcon != null)
        {
            movePanelObjects.chatIcon.SetActive(false);
        }
    }

    public void Init(params object[] args)
    {
        if (args == null)
        {
            args = new object[0];
        }

        MovePanelType typeFromArgs = MultiPlayerGame.GetMovePanelTypeFromMpGame(args);
        if (typeFromArgs != MovePanelType.None)
        {
            movePanelType = typeFromArgs;
        }
        else if (args.Length > 1 && args[0] == null && args[1] is MovePanelType)
        {
            movePanelType = (MovePanelType)args[1];
        }

        if (args.Length > 0 && args[0] is MultiPlayerGame)
        {
            _mpGame = (MultiPlayerGame)args[0];
            _oppProfileData = GetProfileOrDefault(_mpGame.GetOpponentRefId(), _mpGame.GetOpponentFbId(), _mpGame.GetOpponentName());
            // Time left until the game expires: last play plus the bot timeout.
            _timeSpan = Util.GetExpiringTimeSpan(_mpGame.LastPlayed + RuntimeWrapper.BotTimeOutInMinutes * 60);
        }
        else if (args.Length > 0 && args[0] is Motd)
        {
            _motd = (Motd)args[0];
            _oppProfileData = GetProfileOrDefault(_motd.SyncId, _motd.FbId, _motd.Name);
        }
        else if (args.Length > 0 && args[0] is ProfileData)
        {
            _oppProfileData = (ProfileData)args[0];
        }
        else if (movePanelType == MovePanelType.SoloSeriesPanel && SoloSeriesManager.instance != null)
        {
            // The solo series panel is for today's solo bot.
            _oppProfileData = SoloSeriesManager.instance.GetSoloBotProfile();
        }

        if (movePanelObjects != null && movePanelObjects.profileImage != null && _oppProfileData != null)
        {
            movePanelObjects.profileImage.Setup(_oppProfileData);
        }

        CheckAndShowChatIcon();
        InitPanel();
    }

    /// <summary>
    /// When the profile is not known locally, a minimal one is built from the fields given.
    /// </summary>
    private static ProfileData GetProfileOrDefault(string refId, string fbId, string name)
    {
        ProfileData profileData = ProfileManager.profileManager.GetProfile(refId);
        if (profileData == null)
        {
            profileData = new ProfileData(refId, fbId, name);
        }
        return profileData;
    }

    public abstract void InitPanel();

    public abstract void OnPanelButtonClicked();

    public void ToggleBorderLine(bool show)
    {
        if (movePanelObjects != null && movePanelObjects.borderLine != null)
        {
            movePanelObjects.borderLine.SetActive(show);
        }
    }

    /// <summary>
    /// The chat marker shows while the opponent has unread messages.
    /// </summary>
    public void CheckAndShowChatIcon()
    {
        if (movePanelObjects == null || movePanelObjects.chatIcon == null || _oppProfileData == null || ChatManager.instance == null)
        {
            return;
        }

        var chat = ChatManager.instance.GetChatObj(_oppProfileData.RefId);
        movePanelObjects.chatIcon.SetActive(chat != null && chat.ChatLocalData.UnreadCount > 0);
    }

    /// <summary>
    /// The Match of the Day coin tag shows on the creator's game until the reward is granted.
    /// </summary>
    public bool CanShowMOTDTag()
    {
        return _mpGame != null && _mpGame.IsMultiPlayerGameMatchOfTheDay() && !_mpGame.IsMotdRewardGranted
               && _mpGame.CreatedBy == UserWrapper.Instance.SyncId;
    }

    protected void SendYourMoveClickTracking(string track_o = "", string track_c = "")
    {
        string gameId = "", ltsc = "", yc = "";

        if (_mpGame != null)
        {
            gameId = _mpGame.GetGameIdForTracking();
            yc = (movePanelObjects != null && movePanelObjects.chatIcon != null && movePanelObjects.chatIcon.activeSelf) ? "1" : "0";
            // Seconds since the player's last move.
            ltsc = (PSUtil.GetCurrentTimestamp() - _mpGame.CurrentPlayer.LastPlayedTimeStamp).ToString();
        }

        Track.TrackCounter("your_move", gameId, track_c, track_o, (_panelNumber + 1).ToString(), ltsc, yc, "", "");
    }
}
