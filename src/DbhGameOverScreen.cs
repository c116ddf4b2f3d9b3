/*
 * Runs the daily bingo game-over popup. Initialize uses the game state to decide whether the bingo
 * banner and an interstitial ad apply. PostShow either lays out the finished screen at once, when
 * the state is already End, or starts the animation. Static events subscribed in Awake drive the
 * rest: the level indicator grants coins and fades in the buttons, or grants a profile frame and
 * animates a chest box. The inner chest box then hides itself and flies in the new profile image.
 * A static in-progress flag blocks the back button until the button fade sequence ends.
 */
using System;
using System.Text;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DbhGameOverScreen : PopupScreen
{
    /// <summary>
    /// The trailing newline puts the frame name, which SetupFrameNameText appends, on its own line.
    /// </summary>
    private const string FRAME_NAME_TEXT = "YOU'RE NOW A \n";
    private const string COME_BACK_TEXT = "Come back tomorrow to protect your streak!";
    private const string NORMAL_STREAK_TEXT = "Play daily to earn frames faster!";
    private const string FRAME_NAME_PREFIX = "ProfileFrame_";
    private static readonly Vector3 NEW_PROFILE_SCALE_NORMAL = new Vector3(1f, 1f, 1f);
    [Space(), Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private DbhGameboardBingoPopup _dbhBingoPopup;
    [SerializeField] private DbhBingoCollectedPanel _dbhBingoCollectedPanel;
    [SerializeField] private Animator _animator;
    [SerializeField] private DbhGameOverProfileImageOld _profileImageOld;
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENText _frameNameText;
    [SerializeField] private WELRERENText _coinsValueText;
    [SerializeField] private Button _homeButton;
    [SerializeField] private Button _reviewBoardButton;
    [SerializeField] private WELRERENText _comeBackLabelText;
    [Space(), Header("ANIMATION REFERENCES")]
    [SerializeField] private CanvasGroup _profileImageCanvasGroup;
    [SerializeField] private CanvasGroup _frameNameTextCanvasGroup;
    [SerializeField] private Transform _topPositionForChestBox;
    [SerializeField] private Transform _topPositionForProfileImage;
    [SerializeField] private Transform _bottomPosition;
    [SerializeField] private Transform _finalProfileImageTransform;
    [SerializeField] private Transform _animationPanel;
    [SerializeField] private Transform _finalProfileImageParentTransform;
    [SerializeField] private GameObject _raysAndGlowObj;
    [SerializeField] private GameObject _tileparticleObj;
    [SerializeField] private CanvasGroup _nextRewardPanelCanvasGroup;
    [SerializeField] private CanvasGroup _comebackLabelCanvasGroup;
    [SerializeField] private CanvasGroup _homeButtonCanvasGroup;
    [SerializeField] private CanvasGroup _reviewBoardButtonCanvsGroup;
    [SerializeField] private CoinsCounter _coinsCounter;
    [SerializeField] private GameObject _starParticlesObj;
    [SerializeField] private Transform _coinAnimStartPosTransform;
    [SerializeField] private CanvasGroup _coinsValueCanvasGroup;
    [SerializeField] private Transform _coinTextAnimEndTransform;
    /// <summary>
    /// Set in Initialize, and true only when the game state is Complete at that moment. It decides
    /// whether the bingo popup animates and whether the home button may show an ad.
    /// </summary>
    private bool showBingoPanel;
    private bool _showInterstitialAd;
    private DbhChestBox _dbhChestBox;
    /// <summary>
    /// Set when PlayGameOverAnimation starts and cleared only when the PostCoinsAnimComplete
    /// sequence finishes. Because it is static, other classes can read it without a reference to
    /// this screen.
    /// </summary>
    public static bool _dbhGameOverAnimationInProgress { get; private set; }

    [Space(), Header("PREFAB REFERENCES")]
    [SerializeField] private GameObjectBundleReference _chestBoxBundleReference;
    /// <summary>
    /// Raised once the profile image sequence in ShowProfileImageAnimation has fully completed.
    /// </summary>
    public static Action OnProfileImageAnimationComplete;

    private static void RaiseOnProfileImageAnimationComplete()
    {
        OnProfileImageAnimationComplete?.Invoke();
    }

    /// <summary>
    /// These handlers are attached to static events and are removed in OnDestroy. Without the
    /// removal, the events would keep calling into a destroyed screen.
    /// </summary>
    private void Awake()
    {
        DbhLevelIndicator.OnChestBoxLevelIndicatorAnimDone += ShowChestBoxAnimationForFrame;
        DbhInternalChestBox.TriggerProfileImageAnimation += ShowProfileImageAnimation;
        DbhInternalChestBox.TriggerHideChestBox += TriggerHideChestBox;
        DbhLevelIndicator.OnLevelIndicatorAnimHalfComplete += OnLevelIndicatorAnimComplete;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Stops the stuck-prompt idle callback so that the gameboard HUD prompt cannot appear over
        // this screen.
        if (DbhGameboardBottomHud._instance != null)
        {
            IdleTimeManager.UnregisterEvent(DbhGameboardBottomHud._instance.ShowDbhStuckPrompt);
        }

        showBingoPanel = DbhDataManager.instance.DbhSpGame.CurrentState == DbhStateMachine.States.Complete;
        // The ad is offered only after a Complete game, the same condition that shows the bingo
        // popup.
        _showInterstitialAd = showBingoPanel;

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Unsubscribes first so that a later ad closing does not navigate home again, then goes home.
    /// </summary>
    private void OnInterstitialClosed()
    {
        GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
        ShowHomeScreen();
    }

    private void ShowHomeScreen()
    {
        UIController.instance.ShowHomeScreen();
    }

    public override void PostShow()
    {
        if (showBingoPanel)
        {
            _dbhBingoPopup.gameObject.SetActive(true);
            Track.TrackCounter("dialog", "", "", "bingo_dbh", "view");
        }
        else
        {
            _dbhBingoPopup.gameObject.SetActive(false);
        }

        // The collected panel and the old profile image are set up on every show, before choosing
        // between the static layout and the animated one.
        _dbhBingoCollectedPanel.Init();
        _profileImageOld.Setup(ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId));
        // When the state is already End, the reward was collected earlier. Every panel is shown at
        // full alpha and both buttons are enabled directly, with no animation and no change to the
        // in-progress flag.
        if (DbhDataManager.instance.DbhSpGame.CurrentState == DbhStateMachine.States.End)
        {
            _dbhBingoCollectedPanel.gameObject.SetActive(true);
            _dbhBingoCollectedPanel.GetComponent<CanvasGroup>().alpha = 1;
            _dbhBingoCollectedPanel.ShowRope();
            _nextRewardPanelCanvasGroup.alpha = 1;
            _comebackLabelCanvasGroup.alpha = 1;
            _homeButtonCanvasGroup.alpha = 1;
            _reviewBoardButtonCanvsGroup.alpha = 1;
            _homeButton.enabled = true;
            _reviewBoardButton.enabled = true;
        }
        else
        {
            PlayGameOverAnimation();
        }

        // Reported on every show, whichever branch ran above.
        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "view");

        SetupComebackLabelText();
        base.PostShow();
    }

    private void SetupComebackLabelText()
    {
        _comeBackLabelText.text = COME_BACK_TEXT;
    }

    private void PlayGameOverAnimation()
    {
        // The flag is raised even when no bingo sequence runs below. The buttons stay disabled
        // until PostCoinsAnimComplete enables them.
        _dbhGameOverAnimationInProgress = true;
        Sequence seq = DOTween.Sequence();
        if (showBingoPanel)
        {
            // The popup's own sequence replaces the empty one so the callbacks below run on its
            // timeline. The animator starts at 1.0s, the sound plays at 1.1s, and the popup hides
            // when the sequence ends.
            seq = _dbhBingoPopup.ShowBingoAnimation();
            seq.InsertCallback(1.0f, () => { _animator.enabled = true; });
            seq.InsertCallback(1.1f, () => { SoundController.instance.PlayDbhOrbCollectedSound(); });
            seq.AppendCallback(() => { _dbhBingoPopup.gameObject.SetActive(false); });
        }
    }

    public void HomeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The ad needs all three checks to pass. Otherwise the home screen opens immediately, and
        // tracking runs in both cases.
        if (_showInterstitialAd && GamesAdsManager.instance.CanShowInterstitialAd()
                                && GamesAdsManager.instance.CanShowInterstitialAdOnDbhGameboard())
        {
            // Subscribed only for this ad; OnInterstitialClosed removes it again.
            GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
            GamesAdsManager.OnInterstitialClosed += OnInterstitialClosed;
            GamesAdsManager.instance.ShowInterstitialAdOnGameboard();
        }
        else
        {
            UIController.instance.ShowHomeScreen();
        }

        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "continue");
    }

    public void ReviewButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Reopens the gameboard for the same game instance in review form.
        PSScreenManager.ShowScreen<DbhGameboardScreen>(DbhDataManager.instance.DbhSpGame);
        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "review");
    }

    /// <summary>
    /// Whenever the screen is disabled, the state machine is moved to End if it is not there
    /// already, so the next PostShow takes the static layout.
    /// </summary>
    private void OnDisable()
    {
        if (DbhDataManager.instance.DbhSpGame.CurrentState != DbhStateMachine.States.End)
        {
            DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
        }
    }

    private void SetupFrameNameText()
    {
        // For example, a frame name X produces "YOU'RE NOW A \nX".
        StringBuilder nameBuilder = new StringBuilder(FRAME_NAME_TEXT);
        nameBuilder.Append(DbhDataManager.instance.GetCurrentFrameName());
        _frameNameText.text = nameBuilder.ToString();
    }

    /// <summary>
    /// Timeline: the image fades in over 0.1s and grows from zero to 1.8x by 0.3s, while it moves
    /// from the bottom to the top between 0.1s and 0.4s. The rays and particles appear at 0.6s.
    /// From 1.6s it shrinks into its final slot, and stars appear at 1.9s.
    /// </summary>
    public void ShowProfileImageAnimation()
    {
        SetupFrameNameText();
        Sequence seq = DOTween.Sequence();
        // Last sibling draws the image above the other children of its parent.
        _profileImage.transform.SetAsLastSibling();
        _profileImage.transform.position = _bottomPosition.transform.position;
        _profileImage.gameObject.SetActive(true);
        _profileImage.transform.localScale = Constants.VECTOR3_ZERO;
        _profileImageCanvasGroup.alpha = 0;
        seq.Insert(0f, _profileImageCanvasGroup.DOFade(1f, 0.1f));
        Vector3 scaleVector = NEW_PROFILE_SCALE_NORMAL;
        seq.Insert(0f, _profileImage.transform.DOScale((scaleVector) * 1.8f, 0.3f));
        seq.Insert(0.1f,
            _profileImage.transform.DOMove(_topPositionForProfileImage.transform.position, 0.3f));
        seq.InsertCallback(0.6f, () =>
        {
            _tileparticleObj.SetActive(true);
            _raysAndGlowObj.SetActive(true);
        });

        // The callback at 0.6s has already extended the sequence to 0.6s, so this interval holds
        // the image at the top until 1.6s, where the final move begins.
        seq.AppendInterval(1f);
        seq.InsertCallback(1.6f, () =>
        {
            _animationPanel.gameObject.SetActive(false);
            // The animation panel and the old image are hidden at the moment the new image starts
            // moving into the place of the old one.
            _profileImageOld.gameObject.SetActive(false);
        });
        seq.Insert(1.6f,
            _profileImage.transform.DOMove(_finalProfileImageTransform.position, 0.3f));
        seq.Insert(1.6f,
            _profileImage.transform.DOScale(_finalProfileImageTransform.localScale, 0.3f));
        seq.InsertCallback(1.9f,
            () => { _starParticlesObj.SetActive(true); });

        seq.InsertCallback(1.9f,
            () => { _dbhBingoCollectedPanel.CheckAndSetProfileFrameName(); });
        // The panel is hidden again at the end, and only then are listeners told the animation
        // finished.
        seq.OnComplete(() =>
        {
            _animationPanel.gameObject.SetActive(false);
            RaiseOnProfileImageAnimationComplete();
        });
    }

    private void ShowIndicatorAnimation()
    {
        _dbhBingoCollectedPanel.PlayCompleteAnimation();
    }

    /// <summary>
    /// Grants the frame matching today's progress. Its number is the progress's index in the
    /// runtime frame-day list plus one. It then records the grant, moves the state to Reward,
    /// saves, syncs, and refreshes the displayed profile.
    /// </summary>
    private void ShowChestBoxAnimationForFrame(Transform indicatorChestBoxTransform)
    {
        PlayChestBoxAnimation(indicatorChestBoxTransform);
        StringBuilder spriteName = new StringBuilder(FRAME_NAME_PREFIX);
        // Worked case: progress at index 2 gives "ProfileFrame_3". The tracker receives
        // PROFILE_FRAME_NAMES[1] as the previous frame and PROFILE_FRAME_NAMES[2] as the new one.
        // At index 0, the previous frame name is empty.
        int finalFrameNumber = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList
            .IndexOf(DbhDataManager.instance.GetCurrentProgress());
        spriteName.Append(finalFrameNumber + 1);
        Game.GameInstance.ProfilePicFrameName = spriteName.ToString();
        InventoryDataManager.instance.GrantFrame(spriteName.ToString());
        Track.TrackCounter("perks", "earn",
            "frames", "dbh", finalFrameNumber > 0 ? DbhDataManager.PROFILE_FRAME_NAMES[finalFrameNumber - 1] : "",
            DbhDataManager.PROFILE_FRAME_NAMES[finalFrameNumber]);
        DbhDataManager.instance.SetFrameCollectedForTheDay(true);
        DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.Reward);
        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true, "none");
        GameEvents.RaiseOnProfileDataChanged(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
        // The new profile image is filled here, before the chest opens, so it already shows the
        // granted frame when ShowProfileImageAnimation reveals it.
        _profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
    }

    public void PlayChestBoxAnimation(Transform indicatorChestBoxTransform)
    {
        _animationPanel.gameObject.SetActive(true);
        // The chest is created under the animation panel and placed at the indicator's chest so it
        // appears to lift off from there.
        GameObject chestBox = Instantiate(_chestBoxBundleReference.GetAsset(), _animationPanel);
        chestBox.transform.position = indicatorChestBoxTransform.position;
        _dbhChestBox = chestBox.GetComponent<DbhChestBox>();
        Vector3 initPos = chestBox.transform.localPosition;
        Vector3 initScale = chestBox.transform.localScale;
        Sequence seq = DOTween.Sequence();
        // The chest rises while growing to 1.5x over 0.2s, then drops to the bottom position and
        // shrinks back over the next 0.2s. The bounce starts at 0.4s.
        seq.Insert(0f, chestBox.transform.DOMoveY(_topPositionForChestBox.position.y, 0.2f));
        seq.Insert(0f, chestBox.transform.DOScale((initScale) * 1.5f, 0.2f));
        seq.Insert(0.2f, chestBox.transform.DOMoveY(_bottomPosition.position.y, 0.2f));
        seq.Insert(0.2f, chestBox.transform.DOScale((initScale), 0.2f));
        seq.InsertCallback(0.4f, _dbhChestBox.PlayBounceAnimation);
        // The interval pushes completion to 1.1s, which lets the 0.3s bounce finish before the
        // chest opens.
        seq.AppendInterval(0.7f);
        seq.OnComplete(() => { PlayChestBoxOpenAnimation(chestBox); });
    }

    private void PlayChestBoxOpenAnimation(GameObject chestBox)
    {
        // Relies on PlayChestBoxAnimation having stored the chest's component. Otherwise an error
        // is logged before the call below.
        if (_dbhChestBox == null)
        {
            PSGameUtil.LoggerError("DbhGameOverScreen", "PlayChestBoxOpenAnimation",
                "Something is broken please fix it, this cannot be broken.");
        }

        _dbhChestBox.ShowChestBoxOpenAnimation();
    }

    /// <summary>
    /// Hides the chest and fades in the frame name that ShowProfileImageAnimation filled in.
    /// </summary>
    private void TriggerHideChestBox()
    {
        _dbhChestBox.gameObject.SetActive(false);
        _frameNameTextCanvasGroup.DOFade(1f, 0.2f);
    }

    private void OnLevelIndicatorAnimComplete()
    {
        RewardCoinsAndPlayAnimation();
    }

    private void RewardCoinsAndPlayAnimation()
    {
        // The runtime reward value is converted by the economy before it is granted. The same
        // converted amount is shown in the floating text.
        int rewardCoins = RuntimeWrapper.GameCompleteReward.won;
        rewardCoins = Economy.Instance.GetValueForNewEconomy(rewardCoins);
        Economy.instance.AddCoins(rewardCoins, "earn", "game_over_dbh", "dbh");
        DbhDataManager.instance.SetRewardCollectedForTheDay(true);
        // Marks the daily reward collected and moves to End, so reopening the screen skips the
        // animation.
        DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
        _coinsCounter.gameObject.SetActive(true);
        SoundController.instance.PlayDLRCoinGrantSound();
        // The coin burst flies from the start transform into the counter. PostCoinsAnimComplete
        // runs once the burst has finished.
        CoinsCounter.RaiseCoinBurstAnimation(RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins,
            _coinAnimStartPosTransform.position, _coinsCounter, PostCoinsAnimComplete);
        Sequence rewardTextSeq = DOTween.Sequence();
        _coinsValueText.gameObject.SetActive(true);
        // For example, a converted reward of 50 shows "+50".
        _coinsValueText.text = "+" + rewardCoins.ToString();
        rewardTextSeq.Insert(0f, _coinsValueText.transform.DOMoveY(_coinTextAnimEndTransform.position.y, 2f));
        rewardTextSeq.Insert(0f, _coinsValueCanvasGroup.DOFade(0, 2f));
        // The text is hidden at 1s, while its 2s rise and fade are still in progress.
        rewardTextSeq.InsertCallback(1, () => { _coinsValueText.gameObject.SetActive(false); });
    }

    private void PostCoinsAnimComplete()
    {
        // The panels fade in one after another at 0.11s, 0.22s, 0.33s and 0.44s, each over 0.1s.
        // The coin counter hides at 0.5s. The sequence ends at 0.54s, which clears the in-progress
        // flag.
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(0.5f, () => { _coinsCounter.gameObject.SetActive(false); });
        seq.Insert(0.11f, _nextRewardPanelCanvasGroup.DOFade(1f, 0.1f));
        seq.Insert(0.22f, _comebackLabelCanvasGroup.DOFade(1f, 0.1f));
        // Each button is enabled only after its fade completes, so it cannot be tapped while still
        // invisible.
        seq.Insert(0.33f, _homeButtonCanvasGroup.DOFade(1f, 0.1f).OnComplete(()=> {_homeButton.enabled = true;}));
        seq.Insert(0.44f, _reviewBoardButtonCanvsGroup.DOFade(1f, 0.1f).OnComplete(() => {_reviewBoardButton.enabled = true;}));
        seq.OnComplete(() => { _dbhGameOverAnimationInProgress = false; });
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button is ignored while the animation flag is set. Otherwise it goes straight
        // home, without the interstitial check that the home button applies.
        if (_dbhGameOverAnimationInProgress) { } else UIController.instance.ShowHomeScreen();
    }

    private void OnDestroy()
    {
        // Also removes the ad-closed handler, in case the screen is destroyed while an ad it
        // started is still open.
        GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
        DbhLevelIndicator.OnChestBoxLevelIndicatorAnimDone -= ShowChestBoxAnimationForFrame;
        DbhInternalChestBox.TriggerProfileImageAnimation -= ShowProfileImageAnimation;
        DbhInternalChestBox.TriggerHideChestBox -= TriggerHideChestBox;
        DbhLevelIndicator.OnLevelIndicatorAnimHalfComplete -= OnLevelIndicatorAnimComplete;
    }
    
    
}
