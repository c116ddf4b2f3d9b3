/*
 * Fills a popup that compares the local player with one opponent. Initialize reads the game and
 * the opponent ref id from its parameters and loads both profiles. PostShow then runs each setup
 * step in a fixed order: stats for both sides, last-played text, win section, add-friend button,
 * and a coroutine that fills the header one frame later. IncrementPopupShownTs must run before
 * SetupAddFriendButton, because it may clear the PlayerPrefs key that limits the button's pulse
 * animation to once per day. Both close paths go through HardwareBackButtonPressed, which raises
 * the closed event before the base close.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using WellaLor;
using UnityEngine.UI;

public class OpponentProfileStatsPopupV2 : BaseDealsAndSalesPopup
{
    /// <summary>
    /// Left-hand column for the local player; it holds the name, image, wins and average-score
    /// fields that SetupPlayerMetricValues fills.
    /// </summary>
    [SerializeField] private PlayerInfoStruct _playerInfoStruct;
    /// <summary>
    /// Right-hand column for the opponent, filled in the same way by SetupOpponentMetricValues.
    /// </summary>
    [SerializeField] private PlayerInfoStruct _opponentInfoStruct;
    [SerializeField] private ProfileImage _opponentProfileImage;
    [SerializeField] private WELRERENText _opponentName;
    [SerializeField] private LetterTileLayout _highestScoringWord;
    [SerializeField] private WELRERENText _lastPlayedText;
    [SerializeField] private GameObject _highestScoringWordSection;
    [SerializeField] private GameObject _winSection;

    [SerializeField] private AddFriendButton _addFriendButton;

    [SerializeField] private VerticalLayoutGroup _photoSectionVerticalLayoutGroup;
    [SerializeField] private RectTransform _photsectionSectionRt;
    [SerializeField] private RectTransform _contentRt;
    [SerializeField] private RectTransform _addFriendButtonRectTransform;
    [SerializeField] private GameObject _addFriendBottomArea;

    /// <summary>
    /// May be null. SetupAddFriendButton and the bot branch of SetupLastPlayedText both check for
    /// this before use.
    /// </summary>
    private MultiPlayerGame _multiPlayerGame;
    private ProfileData _playerProfileData;
    private ProfileData _opponentProfileData;
    /// <summary>
    /// Looping pulse on the add-friend button. It is killed in OnDestroy, and its OnKill callback
    /// restores the normal scale.
    /// </summary>
    private Tween _buttonTween;

    /// <summary>
    /// Set by IncrementPopupShownTs on each show. It is true when the calendar date has moved on
    /// since the last time this popup was shown.
    /// </summary>
    private bool _isFirstPopupViewToday = false;

    /// <summary>
    /// The placeholder is replaced with the opponent's first name in AddFriendButtonClicked.
    /// </summary>
    private const string ADD_FRIEND_TEXT = "%NAME% has been added as your friend";
    private const float ADD_FRIEND_BUTTON_NORMAL_SCALE = 0.661157f;
    private const float ADD_FRIEND_BUTTON_SCALE_UP = 0.77f;
    /// <summary>
    /// While this key exists, the pulse has already played today. SetupAddFriendButton sets it, and
    /// IncrementPopupShownTs deletes it on the first view of a new day.
    /// </summary>
    private const string PLAYERPREFS_KEY_ADD_FRIEND_PULSATE_OPPONENT_STATS = "ADD_FRIEND_PULSATE_OPPONENT_STATS";
    
    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a MultiPlayerGame or null, and parameters[1] must be a string. Any
        // other type makes the cast throw.
        _multiPlayerGame = (MultiPlayerGame) parameters[0];
        var opponentRefId = ((string) parameters[1]);
        _playerProfileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, true);
        _opponentProfileData = ProfileManager.profileManager.GetProfile(opponentRefId, true);
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        // Must come before SetupAddFriendButton so that the daily pulse key has already been
        // cleared when that method checks for it.
        IncrementPopupShownTs();
        SetupPlayerMetricValues();
        SetupOpponentMetricValues();
        SetupLastPlayedText();
        SetupWinSection();
        SetupAddFriendButton();
        // The header is filled one frame later inside this coroutine, not here.
        StartCoroutine(SetupOpponentHeaderSection());
        Track.TrackCounter("dialog", "", "opp_stats_check", "view", PSScreenManager.GetTopMostTweenedScreen().GetType().ToString(),
            Util.SanitizeBotRefIdForTracking(_opponentProfileData.RefId),
            _opponentProfileData.LastSync.ToString());
    }

    private void IncrementPopupShownTs()
    {
        // Only calendar dates are compared. For example, last shown yesterday at 23:00 and shown
        // now at 01:00 gives true, while two views on the same day give false.
        System.DateTime currentDt = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
        System.DateTime prevPopupShown = PSUtil.ConvertTimestampToDateTime(LastScreenShownTimes
            .Instance.GetLastScreenShownTimestamp<OpponentProfileStatsPopupV2>()).Date;
        _isFirstPopupViewToday = currentDt > prevPopupShown;
        // The timestamp is stored on every show, so the next comparison is against this view.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<OpponentProfileStatsPopupV2>(PSUtil.GetCurrentTimestamp(),
            false);
        if (_isFirstPopupViewToday)
        {
            // Deleting the key lets the pulse animation play again on the first view of a new day.
            PlayerPrefs.DeleteKey(PLAYERPREFS_KEY_ADD_FRIEND_PULSATE_OPPONENT_STATS);
            PlayerPrefs.Save();
        }
    }

    private void SetupAddFriendButton()
    {
        // In the experiment's onboarding games on grid Gb1 or Gb2, both add-friend elements are
        // hidden and the friend check is skipped.
        if(Experiments.OnboardingOptsV3 == 1 && _multiPlayerGame != null && _multiPlayerGame.IsFTUEGame &&
           (_multiPlayerGame.GridType == MultiPlayerGame.GameboardGridType.Gb1 
            || _multiPlayerGame.GridType == MultiPlayerGame.GameboardGridType.Gb2))
        {
            _addFriendButton.gameObject.SetActive(false);
            _addFriendBottomArea.SetActive(false);
            return;
        }
        
        bool isFriend = FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(_opponentProfileData.RefId);
        if (!isFriend)
        {
            _addFriendButton.gameObject.SetActive(true);
            
            // The pulse runs only for human opponents, only under the experiment flag, and at most
            // once per day because the key is set right after.
            if (Experiments.AddFriendOpts == 1 && !_opponentProfileData.IsBot &&
                !PlayerPrefs.HasKey(PLAYERPREFS_KEY_ADD_FRIEND_PULSATE_OPPONENT_STATS))
            {
                // Scales to 0.77 over 0.5 s and yoyos back forever. When the tween is killed, the
                // scale is reset to 0.661157.
                _buttonTween = _addFriendButtonRectTransform
                    .DOScale(new Vector3(ADD_FRIEND_BUTTON_SCALE_UP, ADD_FRIEND_BUTTON_SCALE_UP, 1f), 0.5f).SetLoops(
                        -1, LoopType.Yoyo).OnKill(() =>
                    {
                        _addFriendButtonRectTransform.localScale = new Vector3(ADD_FRIEND_BUTTON_NORMAL_SCALE,
                            ADD_FRIEND_BUTTON_NORMAL_SCALE, 1f);
                    });
                PlayerPrefs.SetInt(PLAYERPREFS_KEY_ADD_FRIEND_PULSATE_OPPONENT_STATS, 1);
                PlayerPrefs.Save();
            }
        }
        else
        {
            _addFriendButton.gameObject.SetActive(false);
        }

        // The bottom area is shown only for a non-friend while the experiment flag is 1. Otherwise
        // it is hidden even if the button is visible.
        if (!isFriend && Experiments.AddFriendOpts == 1)
        {
            _addFriendBottomArea.SetActive(true);
        }
        else
        {
            _addFriendBottomArea.SetActive(false);
        }
    }

    private void SetupWinSection()
    {
        VersusStats stat = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_opponentProfileData.RefId);
        // Hidden when neither side has a recorded win, for example 0 + 0.
        if (stat.PlayerWins + stat.OpponentWins == 0)
        {
            _winSection.SetActive(false);
            return;
        }

        _winSection.SetActive(true);
    }

    private void SetupLastPlayedText()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Played ");
        if (_opponentProfileData.IsBot == false)
        {
            System.TimeSpan timeSpan =
                PSUtil.SubtractTimestamps(PSUtil.GetCurrentTimestamp(), _opponentProfileData.LastSync);
            // A day or more since the opponent's last sync hides the line entirely and leaves the
            // text unset.
            if (timeSpan.Days >= 1)
            {
                HideLastPlayedSection();
                return;
            }

            // For example, 2 h 15 min gives "Played 2 hours ago". Below one hour the minutes are
            // used, so 40 min gives "Played 40 min ago" and 0 min gives "Played 0 min ago".
            if (timeSpan.Hours > 0 && timeSpan.Hours < 24)
            {
                sb.Append(timeSpan.Hours.ToString());
                sb.Append(" hours ago");
            }
            else
            {
                sb.Append(timeSpan.Minutes.ToString());
                sb.Append(" min ago");
            }
        }
        else
        {
            // For bots the text comes from the game's bot type rather than a sync time, so without
            // a game there is nothing to show.
            if (_multiPlayerGame == null)
            {
                HideLastPlayedSection();
                return;
            }

            switch (_multiPlayerGame.GetBotGameType)
            {
                case MultiPlayerGame.BotGameType.BOT_INSTANT:
                {
                    sb.Append("1 min ago");
                    break;
                }
                case MultiPlayerGame.BotGameType.BOT_SHORT:
                {
                    sb.Append("5 min ago");
                    break;
                }
                case MultiPlayerGame.BotGameType.BOT_LONG:
                {
                    sb.Append("5 hours ago");
                    break;
                }
                default:
                    HideLastPlayedSection();
                    break;
            }
        }

        _lastPlayedText.text = sb.ToString();
    }

    private void HideLastPlayedSection()
    {
        _lastPlayedText.gameObject.SetActive(false);
        // Once the text is hidden, the photo section's bottom padding is set to 32.
        _photoSectionVerticalLayoutGroup.padding.bottom = 32;
    }

    private IEnumerator SetupOpponentHeaderSection()
    {
        // Waits until the end of the current frame before filling the image, name and best word.
        yield return new WaitForEndOfFrame();
        
        _opponentProfileImage.Setup(_opponentProfileData, false, false);
        _opponentName.text = _opponentProfileData.Name;

        string word = WordListManager.GetWordForIndex(_opponentProfileData.BestWordId);
        string score = _opponentProfileData.BestWordScore.ToString();

        // Reduces to this: bots always show the section, and humans show it only when
        // BestWordScore is nonzero.
        if (_opponentProfileData.IsBot || (_opponentProfileData.BestWordScore != 0 && !_opponentProfileData.IsBot))
        {
            _highestScoringWordSection.SetActive(true);
            _highestScoringWord.Init(word, score, false);
        }
        else
        {
            _highestScoringWordSection.SetActive(false);
        }

        // Forces both layouts to recompute now, after the best-word section may have been shown or
        // hidden.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRt);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_photsectionSectionRt);
    }

    private void SetupOpponentMetricValues()
    {
        VersusStats stat = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_opponentProfileData.RefId);
        // The name passes through Util.GetStringWithEllipsisAfterLength with a limit of 9.
        _opponentInfoStruct.name.text = Util.GetStringWithEllipsisAfterLength(_opponentProfileData.Name, 9);
        _opponentInfoStruct.profileImage.Setup(_opponentProfileData, false, false);
        _opponentInfoStruct.wins.text = stat.OpponentWins.ToString();
        _opponentInfoStruct.avgWordScore.text =
            _opponentProfileData.AvgWordScore.ToString();
        _opponentInfoStruct.avgGameScore.text = _opponentProfileData.AvgGameScore.ToString();
    }

    private void SetupPlayerMetricValues()
    {
        // Reads the same versus record as the opponent side but shows PlayerWins.
        VersusStats stat = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_opponentProfileData.RefId);
        _playerInfoStruct.name.text = Util.GetStringWithEllipsisAfterLength(_playerProfileData.Name, 9);
        _playerInfoStruct.profileImage.Setup(_playerProfileData, false, false);
        _playerInfoStruct.wins.text = stat.PlayerWins.ToString();
        _playerInfoStruct.avgWordScore.text =
            _playerProfileData.AvgWordScore.ToString();
        _playerInfoStruct.avgGameScore.text = _playerProfileData.AvgGameScore.ToString();
    }

    /// <summary>
    /// Button and icon each send their own tracking label, then share the same add-friend flow.
    /// </summary>
    public void AddFriendButtonClick()
    {
        Track.TrackCounter("dialog", "", "opp_stats_check", "add_friend_button", PSScreenManager.GetTopMostTweenedScreen().GetType().ToString(),
            Util.SanitizeBotRefIdForTracking(_opponentProfileData.RefId));
        AddFriendButtonClicked();
    }

    public void AddFriendIconClick()
    {
        Track.TrackCounter("dialog", "", "opp_stats_check", "add_friend_icon", PSScreenManager.GetTopMostTweenedScreen().GetType().ToString(),
            Util.SanitizeBotRefIdForTracking(_opponentProfileData.RefId));
        AddFriendButtonClicked();
    }

    public void AddFriendButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // When offline, a notification is raised and nothing is added or hidden.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        
        StringBuilder sb = new StringBuilder();
        sb.Append(ADD_FRIEND_TEXT);
        sb.Replace("%NAME%", Util.GetFirstName(_opponentProfileData.Name));
        UIController.instance.ShowToaster(sb.ToString(), Toaster.Type.ADDFRIEND, 2f);
        // The button is deactivated only after its animation sequence completes. The bottom area
        // is hidden at once and the content is rebuilt to close the gap.
        Sequence seq = _addFriendButton.PlayAddFriendButtonAnimation();
        seq.OnComplete(() => _addFriendButton.gameObject.SetActive(false));
        _addFriendBottomArea.SetActive(false);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRt);
        FriendsDataManager.FriendsDataManagerInstance.AddFriend(_opponentProfileData.RefId,
            AddedFriendSource.OpponentStatsPopup);
        // Sets the "ADD_FRIEND_GB_OUTRO" flag in PlayerPrefs and saves it immediately.
        PlayerPrefs.SetInt("ADD_FRIEND_GB_OUTRO", 1);
        PlayerPrefs.Save();
    }

    public void PopupBackgroundTapped()
    {
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "opp_stats_check", "close", PSScreenManager.GetTopMostTweenedScreen().GetType().ToString(),
            Util.SanitizeBotRefIdForTracking(_opponentProfileData.RefId), _opponentProfileData.LastSync.ToString());
        // Routed through HardwareBackButtonPressed, so the close button and the device back button
        // both raise the closed event.
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnOpponentProfilePopupClosed);
        base.HardwareBackButtonPressed();
    }

    private void OnDestroy()
    {
        // Killing the tween fires its OnKill callback, which restores the button's normal scale.
        _buttonTween?.Kill();
    }
}
