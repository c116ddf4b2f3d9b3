/*
 * Popup that lets the player block or unblock an opponent's chat, or open the report popup.
 * Initialize expects the MultiPlayerGame as its single parameter and reads whether the opponent is
 * already in the muted list. PostShow then uses that result to choose the wording and the bubble
 * sprite. Each button records a tracking counter and closes the popup through
 * HardwareBackButtonPressed.
 */
using WELREREN;
using TMPro;
using UnityEngine;
#pragma warning disable CS0612

public class ChatBlockOrReportPopupNew : BaseSystemPopup
{
    [SerializeField] private WELRERENText _blockUnblockText;
    [SerializeField] private WELRERENText _reportText;
    [SerializeField] private WELRERENImage _chatImage;

    private MultiPlayerGame _mpgame = null;
    private ChatManager.MuteType _muteType;
    /// <summary>
    /// Template filled by plain string Replace. For example, with Unblock and a shortened first
    /// name N it becomes "Unblock N's chat".
    /// </summary>
    private const string BLOCK_UNBLOCK_STRING = "{BLOCK_TYPE} {OPP_NAME}'s chat";
    private const string BLOCK_TEXT = "Block";
    private const string UNBLOCK_TEXT = "Unblock";
    private const string BLOCK_TYPE_STRING = "{BLOCK_TYPE}";
    private const string OPP_NAME_STRING = "{OPP_NAME}";
    private const string REPORT_TEXT = "Report {OPP_NAME}";
    const string BLOCK_SPRITE_NAME = "Chat_Block";
    const string UNBLOCK_SPRITE_NAME = "Chat";

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length == 1)
        {
            _mpgame = parameters[0] as MultiPlayerGame;
        }
        // An opponent already in the muted list gets MuteType.Unmute, so the popup offers Unblock.
        // Otherwise it gets Mute and offers Block.
        _muteType = ChatManager.instance.ChatManagerLocalData.MutedPlayersList.Contains(_mpgame.OpponentPlayer.PlayerId)
            ? ChatManager.MuteType.Unmute
            : ChatManager.MuteType.Mute;
        trackO = "chat_options";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        
        string blockText = _muteType == ChatManager.MuteType.Unmute ? UNBLOCK_TEXT : BLOCK_TEXT;
        string bubbleIconSpriteName = _muteType == ChatManager.MuteType.Unmute ? UNBLOCK_SPRITE_NAME : BLOCK_SPRITE_NAME;
        // The opponent's first name is passed through Util.GetStringWithEllipsisAfterLength with a
        // length of 12 before it goes into both labels.
        string oppName = Util.GetStringWithEllipsisAfterLength(Util.GetFirstName(_mpgame.OpponentPlayer.PlayerName), 12);
        
        _blockUnblockText.text = BLOCK_UNBLOCK_STRING.Replace(BLOCK_TYPE_STRING, blockText)
            .Replace(OPP_NAME_STRING, oppName);
        _reportText.text = REPORT_TEXT.Replace(OPP_NAME_STRING, oppName);

        _chatImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(bubbleIconSpriteName);
        
        Track.TrackCounter("dialog", _mpgame.GetGameIdForTracking(), "chat", "chat_options", "view", "",
            _mpgame.GetOpponentRefIdForTracking());        
    }

    public void BlockButtonClicked()
    {
        // When offline, the player only sees a notification. The mute state is not changed and the
        // popup stays open.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            // The action is decided from ChatManager's current answer, not from _muteType. The
            // tracked label on the next lines still comes from _muteType captured in Initialize.
            if (ChatManager.instance.GetMuteTypeForOpponent(_mpgame.OpponentPlayer.PlayerId) ==
                ChatManager.MuteType.Mute)
            {
                ChatManager.instance.UnmuteOpponent(_mpgame.OpponentPlayer.PlayerId);
            }
            else
            {
                ChatManager.instance.MuteOpponent(_mpgame.OpponentPlayer.PlayerId);
            }
            
            var trackString = _muteType == ChatManager.MuteType.Unmute ? "unblock" : "block";
            Track.TrackCounter("dialog", _mpgame.GetGameIdForTracking(), "chat", "chat_options", trackString, "",
                _mpgame.GetOpponentRefIdForTracking());
            HardwareBackButtonPressed();
        }
    }

    public void ReportButtonClicked()
    {
        Track.TrackCounter("dialog", _mpgame.GetGameIdForTracking(), "chat", "chat_options", "report", "",
            _mpgame.GetOpponentRefIdForTracking());
        // The report popup receives the same game object as its single parameter, matching what
        // ChatReportPopupNew.Initialize reads. This popup is then closed.
        PSScreenManager.ShowPopup<ChatReportPopupNew>(_mpgame);
        HardwareBackButtonPressed();
    }

    public void ClosePopup()
    {
        Track.TrackCounter("dialog", _mpgame.GetGameIdForTracking(), "chat", "chat_options", "close", "",
            _mpgame.GetOpponentRefIdForTracking());
        HardwareBackButtonPressed();
    }
}
