/*
 * End-of-leaderboard popup that shows one of two variants: the player's reward with a claim flow,
 * or, when there is no reward, the top three players and a countdown to the next leaderboard.
 * Initialize runs its setup steps in a fixed order. Rank and reward are read first because the
 * layout branches on them, and the event id is fetched before the view is tracked. The claim flow
 * plays a coin burst and then reveals the other buttons and the timer panel. The countdown text
 * registered with TimeManager is released in DoBeforeHide.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class LeaderboardResultsPopup : PopupScreen
{
    #region Instance Variables
    private int _playerPos;
    private int _reward;
    private string _leaderboardId;

    private Sprite _coinStackSprite;
    /// <summary>
    /// The sprite is loaded on first access and cached. A failed load leaves it null, so the next
    /// access tries again.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (_coinStackSprite == null)
            {
                _coinStackSprite = WordOnAssetLoader.LoadAsset(_coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_4", "common", true) as Sprite;
            }

            return _coinStackSprite;
        }
    }


    private const int MAX_TOP_PLAYERS_TO_SHOW = 3;

    private const string NEXT_LEADERBOARD_STARTS_IN_PREFIX = "Next Leaderboard starts in";
    private const string NEXT_LEADERBOARD_STARTS_SOON_PREFIX = "Next Leaderboard starts";
    #endregion


    #region Serialized Variables
    [SerializeField]
    private Image bg;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject timerPanel;

    [SerializeField]
    private TMP_Text nextLbTimer;

    [SerializeField]
    private TMP_Text nextLbTimerPrefix;

    [Header("Variant 1: Reward won")]

    [SerializeField]
    private GameObject rewardsPanel;

    [SerializeField]
    private Image claimButtonCoinStack;

    [SerializeField]
    private ProfileImage selfProfileImage;

    [SerializeField]
    private WELRERENGradient crown;

    [SerializeField]
    private TMP_Text rankText;

    [SerializeField]
    private TMP_Text claimButtonRewardText;

    [SerializeField]
    private Button claimButton;

    [SerializeField]
    private GameObject otherButtons;

    [SerializeField]
    private CoinsCounter coinsCounter;

    [Header("Variant 2: No rewards")]

    [SerializeField]
    private GameObject noRewardsPanel;

    [SerializeField]
    private Transform leaderboardPlayerPanelParent;

    [SerializeField]
    private LeaderboardPlayerPanel leaderboardPlayerPanelPrefab;
    #endregion

    /// <summary>
    /// Any non-zero HomeScreenRevamp experiment value suppresses the popup; otherwise UIController
    /// decides using the reward state.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        if (Experiments.HomeScreenRevamp != 0)
        {
            return false;
        }
        else
        {
            return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardRewardState);
        }
    }

    #region Animations
    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, bg);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.instance.CloseSlideupPopupNew(panel, bg).OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }
    #endregion

    public override BaseScreen Initialize(params object[] parameters)
    {
        SetupReward();
        SetupPopup();
        SetupTimer();
        SetupTrackingValues();

        Track.TrackCounter("dialog", "", "", "leaderboard_over", "view", _leaderboardId);

        return base.Initialize(parameters);
    }

    public override void DoBeforeHide()
    {
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.UnregisterUpdatedTextComponent(nextLbTimer);
        }
    }

    #region Setups
    private void SetupReward()
    {
        // Both values are reset first, so a position below zero leaves the reward at 0, which
        // SetupPopup treats as no reward.
        _reward = 0;
        _playerPos = 0;

        _playerPos = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard();
        if (_playerPos >= 0)
        {
            _reward = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(_playerPos);
        }
    }

    private void SetupPopup()
    {
        bool rewardWon = _reward > 0;

        // Both variants and the coin counter start hidden, so only one panel shows however many
        // times Initialize runs.
        rewardsPanel.SetActive(false);
        noRewardsPanel.SetActive(false);
        coinsCounter.gameObject.SetActive(false);

        if (rewardWon)
        {
            rewardsPanel.SetActive(true);
            selfProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
            // The rank is built from the position followed by Util's suffix wrapped in a rich-text
            // sup tag.
            rankText.text = _playerPos + "<sup>" + Util.GetNumberSuperscript(_playerPos) + "</sup>";
            claimButtonRewardText.text = "" + _reward;
            claimButtonCoinStack.sprite = CoinStackSprite;
            claimButton.gameObject.SetActive(true);
            otherButtons.SetActive(false);
            // The timer panel and the other buttons stay hidden until the claim animation
            // finishes.
            timerPanel.SetActive(false);
            CheckAndSetCrownImage();
        }
        else
        {
            noRewardsPanel.SetActive(true);
            ShowTop3LeaderboardPlayers();
        }
    }

    private void CheckAndSetCrownImage()
    {
        // A rank missing from the map only logs an error and leaves the crown untouched.
        var leaderboardRank = LeaderboardPlayerRankHelper.ConvertPlayerPosToRank(_playerPos);
        var rankColorMap = WordOnAssetLoader.instance.LeaderboardRankToUIMapScriptableObject.RankToUIMaps;

        if (!rankColorMap.ContainsKey(leaderboardRank))
        {
            PSGameUtil.LoggerError("LeaderboardResultsPopup", "CheckAndSetCrownImage", "Rank is missing from rank color map dictionary!");
            return;
        }

        var rankUIMap = rankColorMap[leaderboardRank];
        if (rankUIMap.ShowCrown)
        {
            crown.gameObject.SetActive(true);
            // The corners alternate between the two gradient colours: corners 1 and 3 take the
            // first, corners 2 and 4 the second.
            crown.color1 = rankUIMap.CrownGradientColor1;
            crown.color2 = rankUIMap.CrownGradientColor2;
            crown.color3 = rankUIMap.CrownGradientColor1;
            crown.color4 = rankUIMap.CrownGradientColor2;
        }
    }

    private void SetupTimer()
    {
        bool lbActive = false;

        // A countdown is shown only while no leaderboard is active and the next start lies in the
        // future; every other case ends on the SOON text. The lbActive flag records that a
        // countdown was registered, not that a leaderboard is running.
        if (LeaderBoardDataManager.Instance != null && !LeaderBoardDataManager.Instance.IsLeaderBoardActive())
        {
            var startTime = LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard();

            if (startTime > PSUtil.GetCurrentTimestamp() && TimeManager.Instance != null)
            {
                lbActive = true;
                nextLbTimerPrefix.text = NEXT_LEADERBOARD_STARTS_IN_PREFIX;
                TimeManager.Instance.RegisterTextComponentToBeUpdated(nextLbTimer, startTime, TimeManager.TimerFormat.HMS);
            }
        }

        if (!lbActive)
        {
            nextLbTimerPrefix.text = NEXT_LEADERBOARD_STARTS_SOON_PREFIX;
            nextLbTimer.text = "SOON";
        }
    }

    private void SetupTrackingValues()
    {
        if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null)
        {
            // If there is no current leaderboard, the id stays null and the tracking calls pass
            // null.
            _leaderboardId = LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardEventID().ToString();
        }
    }

    private void ShowTop3LeaderboardPlayers()
    {
        var leaderboard = LeaderBoardDataManager.Instance.GetSortedLeaderboardList();

        // The loop stops at three entries or at the end of the list, and a null list adds no
        // panels. Ranks are passed one-based, so the first entry shows rank 1.
        for (int i = 0; i < MAX_TOP_PLAYERS_TO_SHOW && leaderboard != null && i < leaderboard.Count; i++)
        {
            var newLBPlayerPanel = Instantiate(leaderboardPlayerPanelPrefab, leaderboardPlayerPanelParent);
            newLBPlayerPanel.Init(leaderboard[i].Key, leaderboard[i].Value, i + 1, true, false);
        }
    }
    #endregion

    #region ButtonActions
    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_over", "okay", _leaderboardId);
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public void ClaimButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_over", "claim", _leaderboardId);

        // The button is disabled at once so a second tap cannot start another burst.
        claimButton.interactable = false;

        coinsCounter.gameObject.SetActive(true);
        // The counter starts at the total minus the reward. For example, 1500 coins and a 200
        // reward start it at 1300, 200 below the current total.
        coinsCounter.Init(Economy.Instance.TotalCoins - _reward, false);

        CoinsCounter.RaiseCoinBurstAnimation(50, claimButton.transform.position, coinsCounter, () =>
        {
            claimButton.gameObject.SetActive(false);
            otherButtons.SetActive(true);
            timerPanel.SetActive(true);
        });
    }

    public void ShowLeaderboardScreenButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_over", "leaderboard", _leaderboardId);
        SoundController.instance.PlayTapSound();

        UIController.instance.ShowLeaderboardScreen("leaderboard_over");
    }

    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The shared content is read from the leaderboard_screen PlayerPrefs entry.
        Util.ShareTo(PlayerPrefs.GetString("leaderboard_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ");
        Track.TrackCounter("dialog", "", "", "leaderboard_over", "share", _leaderboardId);
    }
    #endregion
}
