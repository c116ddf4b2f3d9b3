/*
 * Shows the game-over popup for a finished Dbh game and runs its reward sequence. Initialize reads
 * the game state once to decide whether the bingo panel and an interstitial ad apply. PostShow
 * either lays out the finished screen at once (state End) or starts the animation. Static events
 * from DbhLevelIndicator and DbhInternalChestBox drive the rest: one path grants the profile frame
 * and plays the profile-image animation, the other grants coins and then fades in the streak panel
 * and buttons. The static _dbhGameOverAnimationInProgress flag is raised when the animation starts
 * and cleared when the last button fade ends, and it blocks the hardware back button meanwhile.
 */
using System;
using System.Text;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class DbhGameOverScreenV2 : PopupScreen
{
    /// <summary>
    /// The trailing newline puts the frame name, appended in SetupFrameNameText, on its own line
    /// below this prefix.
    /// </summary>
    private const string FRAME_NAME_TEXT = "YOU'RE NOW A \n";
    private const string COME_BACK_TEXT = "Return tomorrow to keep your streak alive";
    private const string NORMAL_STREAK_TEXT = "Play daily to earn frames faster!";
    private const string SHARE_TEXT = "Hey I’m a %FRAME_NAME% now! Download for free and join me in a match.";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] DbhGameboardBingoPopup _dbhBingoPopup;
    [SerializeField] private DbhBingoCollectedPanel _dbhBingoCollectedPanel;
    [SerializeField] private Animator _animator;
    [SerializeField] DbhGameOverProfileImageOld _profileImageOld;
    [SerializeField] ProfileImage _profileImage;
    [SerializeField] WELRERENText _frameNameText;
    [SerializeField] WELRERENText _coinsValueText;
    [SerializeField] Button _homeButton;
    [SerializeField] Button _reviewBoardButton;
    [SerializeField] Button _shareButton;
    [SerializeField] WELRERENText _comeBackLabelText;

    [Space]
    [Header("ANIMATION REFERENCES")]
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
    [SerializeField] private CanvasGroup _shareButtonCanvasGroup;
    [SerializeField] private CoinsCounter _coinsCounter;
    [SerializeField] private GameObject _starParticlesObj;
    [SerializeField] private Transform _coinAnimStartPosTransform;
    [SerializeField] private CanvasGroup _coinsValueCanvasGroup;
    [SerializeField] private Transform _coinTextAnimEndTransform;
    [SerializeField] private RectTransform _streakHolderTransform;
    [SerializeField] private CanvasGroup _streakSavedCanvasGroup;
    [SerializeField] WELRERENImage _glowImage1;
    [SerializeField] WELRERENImage _glowImage2;
    [SerializeField] CanvasGroup _boxGlow;
    [SerializeField] GameObject _profileParticleEffect_1;
    [SerializeField] UIShiny _profilePictureUiShiny;
    [SerializeField] UIShiny _profileBorderUiShiny;
    [SerializeField] CanvasGroup _profileRoundGlowCanvasGroup;

    private bool showBingoPanel;
    private bool _showInterstitialAd;
    private DbhChestBox _dbhChestBox;

    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] ZallaVan.GameObjectBundleReference _chestBoxBundleReference;

    private static readonly Vector3 NEW_PROFILE_SCALE_NORMAL = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Static, so it is shared by every instance and outlives this screen. It is set to true only
    /// in PlayGameOverAnimation and back to false only when the sequence in PostCoinsAnimComplete
    /// completes.
    /// </summary>
    public static bool _dbhGameOverAnimationInProgress { get; private set; }

    /// <summary>
    /// Raised from the OnComplete of the ShowProfileImageAnimation sequence, once the new profile
    /// image has reached its final place.
    /// </summary>
    public static Action OnProfileImageAnimationComplete;

    private static void RaiseOnProfileImageAnimationComplete()
    {
        OnProfileImageAnimationComplete?.Invoke();
    }

    /// <summary>
    /// Each handler added here is removed in OnDestroy. The static events hold a reference to this
    /// instance until then.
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
        // The bottom HUD may not exist. Its stuck prompt is unregistered only when it does, so the
        // idle timer stops firing it while this popup is up.
        if (DbhGameboardBottomHud._instance != null)
        {
            IdleTimeManager.UnregisterEvent(DbhGameboardBottomHud._instance.ShowDbhStuckPrompt);
        }

        // The bingo panel, and later the interstitial ad, apply only when the game is in state
        // Complete at the moment the screen is initialized.
        showBingoPanel = DbhDataManager.instance.DbhSpGame.CurrentState == DbhStateMachine.States.Complete;
        
        _showInterstitialAd = showBingoPanel;

        return base.Initialize(parameters);
    }

    void OnInterstitialClosed()
    {
        GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
        ShowHomeScreen();
    }

    void ShowHomeScreen()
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

        _dbhBingoCollectedPanel.Init();

        _profileImageOld.Setup(ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId));

        // In state End the rewards have already been granted, so no animation runs: every panel
        // and button is set straight to full alpha and enabled.
        if (DbhDataManager.instance.DbhSpGame.CurrentState == DbhStateMachine.States.End)
        {
            _dbhBingoCollectedPanel.gameObject.SetActive(true);
            _dbhBingoCollectedPanel.GetComponent<CanvasGroup>().alpha = 1;
            _dbhBingoCollectedPanel.ShowRope();
            _nextRewardPanelCanvasGroup.alpha = 1f;
            _comebackLabelCanvasGroup.alpha = 1f;
            _homeButtonCanvasGroup.alpha = 1f;
            _reviewBoardButtonCanvsGroup.alpha = 1f;
            _homeButton.enabled = true;
            _reviewBoardButton.enabled = true;
            _shareButton.enabled = true;
            _shareButtonCanvasGroup.alpha = 1f;
        }
        else
        {
            // In any other state the animated path starts, and the rest of the flow is driven by
            // the level-indicator and chest-box events.
            PlayGameOverAnimation();
        }

        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "view");
        SetupComebackLabelText();
        base.PostShow();
    }

    private void SetupComebackLabelText()
    {
        _comeBackLabelText.text = COME_BACK_TEXT;
    }

    void PlayGameOverAnimation()
    {
        _dbhGameOverAnimationInProgress = true;

        // Without the bingo panel this stays an empty sequence and nothing else is scheduled here.
        // The in-progress flag still stays true until PostCoinsAnimComplete finishes.
        Sequence sequence = DOTween.Sequence();

        if (showBingoPanel)
        {
            // Replaces the empty sequence with the one returned by the bingo popup, so the
            // callbacks below are timed against the bingo animation.
            sequence = _dbhBingoPopup.ShowBingoAnimation();
            
            sequence.InsertCallback(1f, () => { _animator.enabled = true; });
            
            sequence.InsertCallback(1.1f, () =>
            {
                SoundController.instance.PlayDbhOrbCollectedSound();
            });

            // Appended, so the popup is hidden only after everything in the bingo sequence has
            // finished.
            sequence.AppendCallback(() =>
            {
                _dbhBingoPopup.gameObject.SetActive(false);
            });
        }
    }

    public void HomeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        
        // The ad is shown only when the bingo panel was shown and both ad checks pass. Otherwise
        // the home screen opens at once.
        if (_showInterstitialAd && GamesAdsManager.instance.CanShowInterstitialAd() && GamesAdsManager.instance.CanShowInterstitialAdOnDbhGameboard())
        {
            // Subscribed only for this ad; OnInterstitialClosed removes it again.
            GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
            GamesAdsManager.OnInterstitialClosed += OnInterstitialClosed;
            // The home screen opens later, from OnInterstitialClosed, once the ad closes.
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
        PSScreenManager.ShowScreen<DbhGameboardScreen>(DbhDataManager.instance.DbhSpGame);
        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "review");
    }

    void OnDisable()
    {
        //set game Over state if game is not complete and win popup is closed
        if (DbhDataManager.instance.DbhSpGame.CurrentState != DbhStateMachine.States.End)
        {
            // Closing the popup by any path forces state End if it was not reached yet.
            DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
        }
    }
    void SetupFrameNameText()
    {
        StringBuilder builder = new StringBuilder(FRAME_NAME_TEXT);
        builder.Append(DbhDataManager.instance.GetCurrentFrameName());
        _frameNameText.text = builder.ToString();
    }

    public void ShowProfileImageAnimation()
    {
        SetupFrameNameText();

        Sequence sequence = DOTween.Sequence();
        // Moved last among its siblings so the image draws above them while it flies up from
        // _bottomPosition.
        _profileImage.transform.SetAsLastSibling();
        _profileImage.transform.position = _bottomPosition.transform.position;
        _profileImage.gameObject.SetActive(true);
        // Starts from zero scale so the 0.2s scale tween to twice normal size reads as a pop-in.
        _profileImage.transform.localScale = Constants.VECTOR3_ZERO;
        
        _profileImageCanvasGroup.alpha = 0f;
        
        sequence.Insert(0f, _profileImageCanvasGroup.DOFade(1, 0.1f));

        Vector3 profilePicScale = NEW_PROFILE_SCALE_NORMAL;
        sequence.Insert(0f, _profileImage.transform.DOScale(profilePicScale*2, 0.2f));
        
        sequence.Insert(0.1f, _profileImage.transform.DOMove(_topPositionForProfileImage.transform.position, .2f));
        
        // At 0.3s, once the move has ended, the image settles from 2x to 1.8x.
        sequence.Insert(0.3f, _profileImage.transform.DOScale(profilePicScale*1.8f, 0.1f)); //In Slight scale up or 'pop'
        sequence.InsertCallback(0.4f, () =>
        {
            _glowImage1.gameObject.SetActive(true);
            _glowImage2.gameObject.SetActive(true);
        });
        //Glow Anim
        sequence.Insert(0.4f, _glowImage1.DOFillAmount(1, 0.5f));
        sequence.Insert(0.4f, _glowImage2.DOFillAmount(1, 0.5f));
        sequence.InsertCallback(0.5f, () =>
        {
            _boxGlow.gameObject.SetActive(true);
            // This fade is a separate tween started by the callback, not part of the sequence.
            _boxGlow.DOFade(1, 0.4f);
        });
        //Glow Anim end
        sequence.InsertCallback(0.9f, () =>
        {
            // The profile is loaded only at 0.9s, while the glows cover the image, so the new
            // frame appears under the effects.
            _profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
            _profileParticleEffect_1.SetActive(true);
        });
        
        //Vfx Start
        sequence.Insert(0.9f,_frameNameTextCanvasGroup.DOFade(1, 0.2f));
        sequence.Insert(0.9f,_profileRoundGlowCanvasGroup.DOFade(1, 0.2f));
        
        //Vfx stop
        sequence.Insert(1f, _glowImage1.DOFade(0f, 0.3f));
        sequence.Insert(1f, _glowImage2.DOFade(0f, 0.3f));
        sequence.Insert(1f, _boxGlow.DOFade(0f, 0.3f));
        sequence.InsertCallback(1.4f, () =>
        {
            // These shine tweens run on their own, outside the sequence, so the sequence's
            // OnComplete does not wait for them.
            DOTween.To(x => _profilePictureUiShiny.effectFactor = x, 0, 1, 0.9f);
            DOTween.To(x => _profileBorderUiShiny.effectFactor = x, 0, 1, 0.9f);
        });
        // The inserts so far end at 1.3s (the glow fades at 1.0s lasting 0.3s). The appended 1.7s
        // interval pushes the end to at least 3.0s, later than every step inserted below, which
        // finish by 2.7s.
        sequence.AppendInterval(1.7f);
        sequence.InsertCallback(2.3f, () => { 
            _animationPanel.gameObject.SetActive(false);
            _profileImageOld.gameObject.SetActive(false);
        });

        // From 2.3s the image travels 0.3s to _finalProfileImageTransform while scaling back to 1.
        // At 2.6s it takes that transform's local scale over 0.1s.
        sequence.Insert(2.3f, _profileImage.transform.DOMove(_finalProfileImageTransform.position, 0.3f));
        sequence.Insert(2.3f, _profileRoundGlowCanvasGroup.DOFade(0f, 0.1f));
        sequence.Insert(2.3f, _profileImage.transform.DOScale(new Vector3(1, 1, 1), 0.3f));
        sequence.Insert(2.6f, _profileImage.transform.DOScale(_finalProfileImageTransform.localScale, 0.1f));
        sequence.InsertCallback(2.7f, () =>
        {
            _starParticlesObj.SetActive(true);
        });
        sequence.InsertCallback(2.7f, () =>
        {
            DOTween.To(x => _profilePictureUiShiny.effectFactor = x, 0, 1, 0.9f);
            DOTween.To(x => _profileBorderUiShiny.effectFactor = x, 0, 1, 0.9f);
            _dbhBingoCollectedPanel.CheckAndSetProfileFrameName();
        });
        sequence.OnComplete(() =>
        {
            // The panel was already hidden at 2.3s. This repeats the hide before the completion
            // event is raised.
            _animationPanel.gameObject.SetActive(false);
            RaiseOnProfileImageAnimationComplete();
        });
    }

    private void ShowIndicatorAnimation()
    {
        _dbhBingoCollectedPanel.PlayCompleteAnimation();
    }

    private void ShowChestBoxAnimationForFrame(Transform indicatorChestBoxTransform)
    {
        PlayChestBoxAnimation(indicatorChestBoxTransform);
        StringBuilder builder = new StringBuilder("ProfileFrame_");
        // The frame number is the 1-based position of today's progress in frameDayList. For
        // example, progress found at index 2 gives "ProfileFrame_3" and tracks
        // PROFILE_FRAME_NAMES[1] as previous and [2] as new. At index 0 the previous name is sent
        // as "".
        int frameIndex = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.IndexOf(DbhDataManager.instance.GetCurrentProgress());
        builder.Append(frameIndex + 1);
        Game.GameInstance.ProfilePicFrameName = builder.ToString();
        InventoryDataManager.instance.GrantFrame(builder.ToString());
        Track.TrackCounter("perks", "earn", "frames", "dbh",
            frameIndex > 0 ? DbhDataManager.PROFILE_FRAME_NAMES[frameIndex - 1] : "",
            DbhDataManager.PROFILE_FRAME_NAMES[frameIndex]);
        // The frame is marked collected and the state moves to Reward. The game content is then
        // saved, synced to the server, and the profile change is broadcast.
        DbhDataManager.instance.SetFrameCollectedForTheDay(true);
        DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.Reward);
        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true, "none");
        GameEvents.RaiseOnProfileDataChanged(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId));
    }

    public void PlayChestBoxAnimation(Transform indicatorChestBoxTransform)
    {
        _animationPanel.gameObject.SetActive(true);
        Sequence sequence = DOTween.Sequence();
        // The profile-image animation starts 0.5s after the animation panel is shown.
        sequence.InsertCallback(0.5f, () => { ShowProfileImageAnimation(); });
    }

    private void PlayChestBoxOpenAnimation(GameObject chestBox)
    {
        if (_dbhChestBox == null)
        {
            PSGameUtil.LoggerError("DbhGameOverScreenV2", "PlayChestBoxOpenAnimation", "Something is broken please fix it, this cannot be broken.");
        }
        _dbhChestBox.ShowChestBoxOpenAnimation();
    }

    void TriggerHideChestBox()
    {
        _dbhChestBox.gameObject.SetActive(false);
        _frameNameTextCanvasGroup.DOFade(1, 0.2f);
    }

    /// <summary>
    /// Fired halfway through the level indicator's animation, so coins are granted while that
    /// animation is still running.
    /// </summary>
    void OnLevelIndicatorAnimComplete() => RewardCoinsAndPlayAnimation();

    void RewardCoinsAndPlayAnimation()
    {
        int coins = RuntimeWrapper.GameCompleteReward.won;
        // The raw win reward is converted by the economy before being added. That converted value
        // is what the "+" label shows, while the burst animation is sized by hintCoins.
        coins = Economy.Instance.GetValueForNewEconomy(coins);
        Economy.instance.AddCoins(coins, "earn", "game_over_dbh", "dbh");
        DbhDataManager.instance.SetRewardCollectedForTheDay(true);
        // The state reaches End here, so OnDisable will not change it again later.
        DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.End);
        _coinsCounter.gameObject.SetActive(true);
        SoundController.instance.PlayDLRCoinGrantSound();
        CoinsCounter.RaiseCoinBurstAnimation(RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins,
            _coinAnimStartPosTransform.position, _coinsCounter,
            PostCoinsAnimComplete, true, 1f, false, 150f);
        
        Sequence sequence = DOTween.Sequence();
        _coinsValueText.gameObject.SetActive(true);
        _coinsValueText.text = "+" + coins;
        sequence.Insert(0, _coinsValueText.transform.DOMoveY(_coinTextAnimEndTransform.position.y, 2f));
        sequence.Insert(0, _coinsValueCanvasGroup.DOFade(0,2f));
        // The label rises and fades over 2s but is hidden after 1s, so only the first half of both
        // tweens is visible.
        sequence.InsertCallback(1f,
            () =>
            {
                _coinsValueText.gameObject.SetActive(false);
            });
    }
    
    void PostCoinsAnimComplete()
    {
        Sequence sequence = DOTween.Sequence();
        
        sequence.InsertCallback(.5f,
            () =>
            {
                // Hides the coin counter half a second after the burst has finished.
                _coinsCounter.gameObject.SetActive(false);
            });

        // The callbacks at time 0 run in insertion order. The streak holder is repositioned,
        // hidden and collapsed to zero x-scale first, then shown again by the next callback.
        sequence.InsertCallback(0, () =>
        {
            _dbhBingoCollectedPanel.SetupStreakHolderPosition();
            _dbhBingoCollectedPanel.SetupNextFrameDayPanelPosition();
            _streakHolderTransform.gameObject.SetActive(false);
            _streakHolderTransform.localScale = new Vector3(0, _streakHolderTransform.localScale.y, 1);
        });

        sequence.InsertCallback(0, ()=>_streakHolderTransform.gameObject.SetActive(true));
        
        // Only when IsFrameDay(-1) holds does the streak holder widen to 0.85 and the streak-saved
        // label fade in. Otherwise the holder stays collapsed at zero width.
        if (DbhDataManager.instance.IsFrameDay(-1))
        {
            sequence.Insert(0, _streakHolderTransform.DOScaleX(0.85f, 0.1f));
            sequence.Insert(0.11f,_streakSavedCanvasGroup.DOFade(1, 0.1f));
        }
        
        // The remaining panels fade in 0.11s apart. Each button becomes clickable only when its
        // own fade completes, so it cannot be pressed while still transparent.
        sequence.Insert(0.22f, _nextRewardPanelCanvasGroup.DOFade(1, 0.1f));
        sequence.Insert(0.33f, _comebackLabelCanvasGroup.DOFade(1, 0.1f));
        sequence.Insert(0.44f, _homeButtonCanvasGroup.DOFade(1, 0.1f).OnComplete(() => _homeButton.enabled = true));
        sequence.Insert(0.55f, _reviewBoardButtonCanvsGroup.DOFade(1, 0.1f).OnComplete(() => _reviewBoardButton.enabled = true));
        sequence.Insert(0.66f, _shareButtonCanvasGroup.DOFade(1, 0.1f).OnComplete(() => _shareButton.enabled = true));
        // Clearing the flag here is what re-enables the hardware back button.
        sequence.OnComplete(() => _dbhGameOverAnimationInProgress = false);
    }

    public override void HardwareBackButtonPressed()
    {
        // Back presses are ignored while the game-over animation runs, and go straight to the home
        // screen afterwards.
        if (_dbhGameOverAnimationInProgress) return;
        UIController.instance.ShowHomeScreen();
    }

    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // Experiments.PopupUi chooses the share popup: 0 opens DbhSharePopup, any other value
        // opens DbhSharePopupV2.
        if (Experiments.PopupUi == 0)
        {
            PSScreenManager.ShowPopup<DbhSharePopup>();
        }
        else
        {
            PSScreenManager.ShowPopup<DbhSharePopupV2>();
        }

        Track.TrackCounter("dialog", DbhDataManager.instance.DbhSpGame.GameId, "", "game_over_dbh", "share");
    }

    private void OnDestroy()
    {
        // Removes the interstitial handler too, in case the screen is destroyed while an ad it
        // asked for is still open.
        GamesAdsManager.OnInterstitialClosed -= OnInterstitialClosed;
        DbhLevelIndicator.OnChestBoxLevelIndicatorAnimDone -= ShowChestBoxAnimationForFrame;
        DbhInternalChestBox.TriggerProfileImageAnimation -= ShowProfileImageAnimation;
        DbhInternalChestBox.TriggerHideChestBox -= TriggerHideChestBox;
        DbhLevelIndicator.OnLevelIndicatorAnimHalfComplete -= OnLevelIndicatorAnimComplete;
    }
}
