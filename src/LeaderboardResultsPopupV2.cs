/*
 * Shows the end-of-leaderboard result popup in one of two layouts: a reward layout with the
 * player's rank, coin prize and a claim flow, or a no-reward layout listing the top players.
 * Initialize runs the setup steps in a fixed order. SetupReward fills _playerPos and _reward, and
 * SetupPopup reads them to pick the layout. SetupTimer then sets up the next-event countdown, and
 * SetupTrackingValues stores the leaderboard id that every tracking call sends. The countdown
 * registered with TimeManager in SetupTimer is removed again in DoBeforeHide.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using StateMachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardResultsPopupV2 : PopupScreen
{
    [SerializeField] private WELRERENImage             trophyImage;
    [SerializeField] private WELRERENImage             headerImage;
    [SerializeField] private WELRERENImage             bg;
    [SerializeField] private GameObject            panel;
    [SerializeField] private GameObject            timerPanel;
    [SerializeField] private WELRERENText              nextLbTimer;
    [SerializeField] private WELRERENText              nextLbTimerPrefix;

    [Header("Variant 1: Reward won")] [SerializeField]
    private GameObject rewardsPanel;

    [SerializeField] private WELRERENImage            coinStack;
    [SerializeField] private ProfileImage         selfProfileImage;
    [SerializeField] private WELRERENText             rankText;
    [SerializeField] private WELRERENText             rankSubscriptText;
    [SerializeField] private WELRERENText             rewardText;
    [SerializeField] private Button               claimButton;
    [SerializeField] private GameObject           otherButtons;
    [SerializeField] private CoinsCounter         coinsCounter;

    [Header("Variant 2: No rewards")] [SerializeField]
    private GameObject noRewardsPanel;

    [SerializeField] private Transform leaderboardPlayerPanelParent;

    private int _playerPos;
    private int _reward;
    private string _leaderboardId;
    private Sprite _rewardImage;

    /// <summary>
    /// Loads the reward sprite lazily and caches it in _rewardImage, so later reads skip the load.
    /// The sprite name comes from the tier of _playerPos, so it must first be read after
    /// SetupReward has run.
    /// </summary>
    private Sprite RewardImage
    {
        get
        {
            if (_rewardImage == null)
            {
                _rewardImage = (Sprite) WordOnAssetLoader.LoadAsset(_rewardImage, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, LeaderboardPlayerRankHelperV2.GetRewardSpriteNameFromRank(LeaderboardPlayerRankHelperV2.ConvertPlayerPosToRank(_playerPos)), "leaderboardv2", true);
            }

            return _rewardImage;
        }
    }

    /// <summary>
    /// Caps the number of rows built in the no-reward layout.
    /// </summary>
    private const int    MAX_TOP_PLAYERS_TO_SHOW        = 3;
    /// <summary>
    /// The "in" prefix goes with a live countdown; the other prefix goes with the fixed "SOON" text
    /// set in SetupTimer.
    /// </summary>
    private const string NEXT_LEADERBOARD_STARTS_IN_PREFIX   = "Next Event starts in";
    private const string NEXT_LEADERBOARD_STARTS_SOON_PREFIX = "Next Event starts";


    [SerializeField] private ZallaVan.AssetBundleReference<Sprite>     headerImageBundleReference;
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite>     trophyImageBundleReference;
    [SerializeField] private ZallaVan.AssetBundleReference<GameObject> leaderboardPlayerPanelPrefab;

    /// <summary>
    /// Palette colours for the reward text, chosen by tier in GetCoinTextColorFromPlayerRank.
    /// </summary>
    private static WELRERENColorInPalette FIRST_RANK_TEXT_COLOR  = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._22);
    private static WELRERENColorInPalette SECOND_RANK_TEXT_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals,       WELRERENIndexInPalette._14);
    private static WELRERENColorInPalette WHITE_COLOR            = new WELRERENColorInPalette(WELRERENColorType.Neutrals,       WELRERENIndexInPalette._10);

    #region Display Logic

    /// <summary>
    /// Returns false when there is no UIController instance; otherwise returns whatever
    /// UIController reports for the leaderboard reward state.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardRewardState);
    }

    private WELRERENColorInPalette GetCoinTextColorFromPlayerRank(LeaderboardRankV2 rank)
    {
        // Tier_3 and Tier_1 share the first colour and Tier_2 gets the second. Any other tier
        // falls through to white.
        switch (rank)
        {
            case LeaderboardRankV2.Tier_3:
            case LeaderboardRankV2.Tier_1:
                return FIRST_RANK_TEXT_COLOR;
            case LeaderboardRankV2.Tier_2:
                return SECOND_RANK_TEXT_COLOR;
            default:
                return WHITE_COLOR;
        }
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, bg);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // OnKill fires both when the tween completes and when it is killed early, so the callback
        // runs in either case.
        AnimationManager.instance.CloseSlideupPopupNew(panel, bg).OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The order matters: SetupPopup reads _reward and _playerPos set by SetupReward, and the
        // view event below needs _leaderboardId from SetupTrackingValues.
        SetupReward();
        SetupPopup();
        SetupTimer();
        SetupTrackingValues();
        
        Track.TrackCounter("dialog","", "", "leaderboard_over","view", _leaderboardId, "", "", "");
        return base.Initialize(parameters);
    }

    public override void DoBeforeHide()
    {
        // Undoes the registration made in SetupTimer, so TimeManager stops writing to nextLbTimer
        // once the popup hides.
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.UnregisterUpdatedTextComponent(nextLbTimer);
        }
    }

    #endregion


    #region Setup

    private void SetupReward()
    {
        // Both fields are reset first so values from an earlier show never carry over.
        _reward     = 0;
        _playerPos = 0;

        _playerPos = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard();

        // A negative position leaves _reward at 0 but keeps the negative value in _playerPos. For
        // example, a position of -1 gives a reward of 0 and so the no-reward layout.
        if (_playerPos >= 0)
        {
            _reward = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardPosition(_playerPos);
        }
    }

    private void SetupPopup()
    {
        // Only the reward amount decides the layout, so a valid position whose reward is 0 also
        // gets the no-reward layout.
        bool hasReward = _reward > 0;

        // Disable all panels first
        rewardsPanel.SetActive(false);
        noRewardsPanel.SetActive(false);
        coinsCounter.gameObject.SetActive(false);
        timerPanel.SetActive(false);

        // Both sprites are set in either layout.
        trophyImage.sprite = trophyImageBundleReference.GetAsset();
        headerImage.sprite = headerImageBundleReference.GetAsset();

        if (hasReward)
        {
            rewardsPanel.SetActive(true);

            selfProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false), false);
            // Shows the raw position number, with the suffix from Util written separately into the
            // subscript text.
            rankText.text         = _playerPos.ToString();
            rankSubscriptText.text = Util.GetNumberSuperscript(_playerPos);
            rewardText.text       = _reward.ToString();
            // The colour depends on the tier derived from the position, not on the reward amount.
            rewardText.themedColor = GetCoinTextColorFromPlayerRank(LeaderboardPlayerRankHelperV2.ConvertPlayerPosToRank(_playerPos));
            rewardText.OnThemedSetup();
            coinStack.sprite      = RewardImage;

            // Set to the state after animating to the coins
            claimButton.gameObject.SetActive(true);
            coinStack.gameObject.SetActive(true);
            otherButtons.SetActive(false);
            timerPanel.SetActive(false);
        }
        else
        {
            noRewardsPanel.SetActive(true);
            // Without a reward the timer shows at once; in the reward layout it appears only after
            // claiming.
            timerPanel.SetActive(true);
            ShowTop3LeaderboardPlayers();
        }
    }

    private void SetupTimer()
    {
        // A live countdown needs a data manager, an inactive leaderboard, a next start strictly in
        // the future and a TimeManager; otherwise the fixed "SOON" text is used.
        bool timerSetToActualTime = false;

        if (LeaderBoardDataManager.Instance != null && !LeaderBoardDataManager.Instance.IsLeaderBoardActive())
        {
            long nextLbStartTimestamp = LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard();
            // A next start equal to or earlier than the current timestamp fails this test and
            // falls back to "SOON".
            if (nextLbStartTimestamp > PSUtil.GetCurrentTimestamp() && TimeManager.Instance != null)
            {
                timerSetToActualTime              = true;
                nextLbTimerPrefix.text = NEXT_LEADERBOARD_STARTS_IN_PREFIX;
                // From here on TimeManager keeps nextLbTimer updated toward the start timestamp in
                // the DHM format.
                TimeManager.Instance.RegisterTextComponentToBeUpdated(nextLbTimer, nextLbStartTimestamp,
                                                                      TimeManager.TimerFormat.DHMNoSeperator);
            }
        }

        if (!timerSetToActualTime)
        {
            nextLbTimerPrefix.text = NEXT_LEADERBOARD_STARTS_SOON_PREFIX;
            nextLbTimer.text       = "SOON";
        }
    }

    private void SetupTrackingValues()
    {
        // With no data manager or no current leaderboard, _leaderboardId is left unchanged and the
        // tracking calls send that value.
        if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null)
        {
            _leaderboardId = LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardEventID().ToString();
        }
    }

    private void ShowTop3LeaderboardPlayers()
    {
        var leaderboardList = LeaderBoardDataManager.Instance.GetSortedLeaderboardList();
        // Mathf.Min covers short lists: two entries build two rows, and an empty list builds none.
        int rowCount = Mathf.Min(MAX_TOP_PLAYERS_TO_SHOW, leaderboardList.Count);

        // Builds up to three rows, one per available entry in the sorted list. Rows are added under
        // the parent on every call and are never cleared here.
        for (int i = 0; i < rowCount; i++)
        {
            GameObject                  itemGo  = Instantiate(leaderboardPlayerPanelPrefab.GetAsset(), leaderboardPlayerPanelParent);
            LeaderboardPanelV2 panelV2 = itemGo.GetComponent<LeaderboardPanelV2>();
            // Each entry's key and value are passed along with a 1-based rank, so index 0 shows as
            // rank 1.
            panelV2.Init(leaderboardList[i].Key, leaderboardList[i].Value, i + 1, true);
        }
    }

    #endregion

    #region Button Logic

    public void CloseButtonClicked()
    {
        // Logs the event, plays the tap sound, then runs CheckHide.
        Track.TrackCounter("dialog","", "", "leaderboard_over","okay",_leaderboardId,"","","");
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public void ClaimButtonClicked()
    {
        Track.TrackCounter("dialog","", "", "leaderboard_over","claim",_leaderboardId,"","","");
        // Disabled right away so repeated taps cannot start a second burst while the first is
        // running.
        claimButton.interactable = false;
        coinsCounter.gameObject.SetActive(true);
        // The counter starts from the total minus the reward. For example, with 1500 total coins
        // and a 500 reward it starts at 1000.
        coinsCounter.Init(Economy.Instance.TotalCoins - _reward);
        CoinsCounter.RaiseCoinBurstAnimation(50, coinStack.transform.position,
                                             coinsCounter, () =>
                                             {
                                                 // Runs when the burst finishes and switches to the
                                                 // post-claim layout: claim button and coin stack
                                                 // hidden, other buttons and timer shown.
                                                 claimButton.gameObject.SetActive(false);
                                                 coinStack.gameObject.SetActive(false);
                                                 otherButtons.SetActive(true);
                                                 timerPanel.SetActive(true);
                                             });
    }

    public void ShowLeaderboardScreenButtonClicked()
    {
        Track.TrackCounter("dialog","", "", "leaderboard_over","leaderboard",_leaderboardId,"","","");
        SoundController.instance.PlayTapSound();
        // Passes "leaderboard_over" as the source tag, the same label these tracking calls use.
        UIController.instance.ShowLeaderboardScreen("leaderboard_over");
    }

    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        
        // The first argument is read from PlayerPrefs under the "leaderboard_screen" key.
        Util.ShareTo(PlayerPrefs.GetString("leaderboard_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ");
       
        // Unlike the other buttons, the share event is tracked after the action rather than before
        // it.
        Track.TrackCounter("dialog","", "", "leaderboard_over","share",_leaderboardId,"","","");
    }

    #endregion
}
