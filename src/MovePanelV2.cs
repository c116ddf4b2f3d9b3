using System;
using WELREREN;
using WELREREN.PSAnalyticsUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for all active-game cards: opponent profile, chat marker, click handling and analytics.
/// </summary>
public class MovePanelV2 : MonoBehaviour
{
    protected const string SCORE_TEXT = "<color=#4A498F>%USER_SCORE%</color><color=#C3BFD0> vs %OPP_SCORE%</color>";

    [Space] [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private Button _panelButton;
    [SerializeField] protected GameObject _chatIcon;

    protected ActiveGamesPanelType _activeGamesPanelType;
    protected ProfileData _oppProfileData;
    protected MultiPlayerGame _mpGame;
    protected TimeSpan _timeSpan;
    protected int _panelNumber;

    public int PanelNumber
    {
        get { return _panelNumber; }
        set { _panelNumber = value; }
    }
    
    public MultiPlayerGame MpGame
    {
        get { return _mpGame; }    
    }

    protected virtual void Awake()
    {
        // Chat events are subscribed only if the card has a chat icon; unsubscribing in OnDestroy
        // is harmless either way.
        if (_chatIcon != null)
        {
            ChatManager.OnChatMessageRecieved += OnChatMessageReceived;
            ActiveGamesSection.OnListRepopulationComplete += OnHomeScreenRefreshed;
            ChatManager.OnChatUnreadCountReset += OnChatUnreadCountReset;
            MoreGamesPopupNew.OnInitializationComplete += CheckAndShowChatIcon;
        }
    }

    private void OnEnable()
    {
        // Only scales above 1 are applied, without the 1.5 cap used in ActiveGamesSection. A later
        // dimension change clamps it.
        if (CarouselSectionScroll.ScaleToUse > 1)
        {
            Vector3 setScale = new Vector3(CarouselSectionScroll.ScaleToUse, CarouselSectionScroll.ScaleToUse, 1);
            transform.localScale = setScale;
        }
    }

    public void Init(ActiveGamesPanelType activeGamesPanelType, MultiPlayerGame mpGame)
    {
        _activeGamesPanelType = activeGamesPanelType;
        _mpGame = mpGame;
        // When the profile is missing locally, a minimal one is built from the game's opponent
        // fields so the UI always has data.
        _oppProfileData = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId());

        //Hacks: To handle the desync between backend server data and in game setup until fixed
        //Once all mp game data is loaded from server, it'll be refered at the first priority from there
        //But this is the issue because of the sync issue
        if (_oppProfileData == null)
        {
            _oppProfileData = new ProfileData(_mpGame.GetOpponentRefId(), _mpGame.GetOpponentFbId(), _mpGame.GetOpponentName());
        }
        
        SetExpiringTimeSpan(_mpGame.LastPlayed);
        InitUI();
        AssignOnClickOnPanelButton();
    }
    
    private void SetExpiringTimeSpan(long lastPlayed)
    {
        // Expiry is last play plus the bot timeout in seconds, e.g. 1440 minutes adds 86400.
        long expiryEndTimeStamp = _mpGame.LastPlayed + RuntimeWrapper.BotTimeOutInMinutes * 60;
        _timeSpan = Util.GetExpiringTimeSpan(expiryEndTimeStamp);
    }

    protected virtual void InitUI()
    {
        _profileImage.Setup(_oppProfileData);
    }

    protected bool CanShowChatIcon()
    {   
        bool canShowChat = false;
        
        // Returns false when there is no chat object yet, as well as when the unread count is
        // zero.
        var chat = ChatManager.instance.GetChatObj(_oppProfileData.RefId);

        if (chat != null && chat.ChatLocalData.UnreadCount > 0)
        {
            canShowChat = true;
        }

        return canShowChat;
    }

    private void AssignOnClickOnPanelButton()
    {
        // Clears old listeners so that re-initialising a cached panel does not stack click
        // handlers.
        _panelButton.onClick.RemoveAllListeners();
        _panelButton.onClick.AddListener(OnPanelButtonClicked);
    }

    public virtual void OnPanelButtonClicked()
    {
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);  
    }

    public virtual void ChatButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "chat","","","","","");
        
        //if chat is unlocked then we land into chat screen. Otherwise, we roll into the game
        if (ChatManager.instance.IsChatUnlockedForUser(_oppProfileData.RefId, _mpGame))
        {
            //CHAT - Flag
            ChatUIController.instance.OpenChatScreenDirectly = true;
        }

        OnPanelButtonClicked();
    }

    #region CHAT HANDLING
    private void OnChatMessageReceived(Message obj)
    {
        ToggleChatIcon(obj.SenderSyncId);
    }
    
    private void ToggleChatIcon(string oppSyncId)
    {
        // Messages from other senders are ignored, so each card reacts only to its own opponent.
        if (_oppProfileData.RefId.Equals(oppSyncId))
        {
            CheckAndShowChatIcon();
        }
    }
    
    private void CheckAndShowChatIcon()
    {
        if (_chatIcon == null)
        {
            return;
        }
        
        var chat = ChatManager.instance.GetChatObj(_oppProfileData.RefId);

        if (chat != null)
        {
            // With no chat object the icon keeps its previous state.
            _chatIcon.SetActive(chat.ChatLocalData.UnreadCount > 0);
        }
    }
    
    private void OnHomeScreenRefreshed()
    {
        CheckAndShowChatIcon();
    }
    
    private void OnChatUnreadCountReset(string oppSyncId)
    {
        CheckAndShowChatIcon();
    }
    #endregion
    //Added track section to send counters with panel click info
    protected void SendActiveGameCardClickActionsTracking(string track_o = "",string track_c = "")
    {
        string gameId = "", src = "", ltsc = "", yc = "";
        
        if (_mpGame != null)
        {
            gameId = _mpGame.GetGameIdForTracking();
            yc = (_chatIcon != null && _chatIcon.activeSelf) ? "1" : "0";
            // Seconds since the player's last move, as the same units as PSUtil timestamps.
            ltsc = (PSUtil.GetCurrentTimestamp() - _mpGame.CurrentPlayer.LastPlayedTimeStamp).ToString();
            // Auto-started background games override any caller value, with "ym_auto".
            if (_mpGame.CreationType == MultiPlayerGame.GameCreationType.SELF_STARTED_AUTOMATIC_IN_BACKGROUND) track_o = "ym_auto";
        }
        
        Track.TrackCounter("your_move", gameId, track_c,track_o,(_panelNumber + 1).ToString(),ltsc,yc,"","");
    }
    
    protected virtual void OnDestroy()
    {
        ChatManager.OnChatMessageRecieved -= OnChatMessageReceived;
        ActiveGamesSection.OnListRepopulationComplete -= OnHomeScreenRefreshed;
        ChatManager.OnChatUnreadCountReset -= OnChatUnreadCountReset;
        MoreGamesPopupNew.OnInitializationComplete -= CheckAndShowChatIcon;
    }
}
