/*
 * Shows the end-of-game popup for a finished game. Initialize stores the completion type and the
 * game. PostShow marks the game completed, adds one to the player's result-screen view count, sets
 * up each section, and starts a single DOTween sequence that animates the content, the win/lose
 * text and the coin reward. CheckAndSetRewardValues fills the reward and shouldShowReward fields,
 * which the coin stack setup and the animation read later, so it must run before both. One second
 * later an Invoke reveals either the solo-series continue buttons or the next/new game buttons.
 * The watch-to-earn flow subscribes to rewarded-video events, and DoBeforeHide removes those
 * handlers and kills any live tweens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;
using WellaLor;
using UnityEngine.UI;
using TMPro;
using Object = System.Object;

public class GameOverScreen : PopupScreen
{
    private const string RESIGN_TEXT = " Resigned";
    private const string PLAYER_TEXT = "You";

    private const string NEXT_GAME_TEXT = "Next Game";
    private const string NEW_GAME_TEXT = "New Game";
    private const string CONTINUE_GAME_TEXT = "Continue";
    private const string CONTINUE_NEXT_LEVEL = "Next Level";
    
    
    //1 second
    private const float NEXT_GAME_BUTTON_SHOW_TIME = 1.0f;
    private const string COIN_STACK_SPRITE_NAME = "coin_stack_1";
    
    public const float MAIN_TEXT_WIN_FONT_SIZE = 155f;
    public const float MAIN_TEXT_LOSE_FONT_SIZE = 135f;
    /// <summary>
    /// The %COINS% placeholder is replaced with the granted amount, so a reward of 20 shows as
    /// "+20".
    /// </summary>
    private const string COIN_REWARD_STR = "+%COINS%";
    /// <summary>
    /// The same %COINS% placeholder is filled in CheckAndShowW2EButton with the watch-to-earn
    /// amount; the sprite tag is left for TextMeshPro to render.
    /// </summary>
    private const String W2E_BUTTON_STR = "Watch for <sprite index=2> +%COINS%";
    private const float NEXT_BUTTON_SCALE_DELAY = 5f;
    private const float BUTTON_SCALE_DURATION = 0.5f;
    
    /// <summary>
    /// Applied as the ribbon's anchored position after it is reparented under the winner's profile
    /// image, so it is relative to that image.
    /// </summary>
    private readonly Vector3 WINNER_RIBBON_POSITION = new Vector3(-7.0f, -90.0f, 0.0f);
    private readonly Vector3 WINNER_RIBBON_SCALE = new Vector3(0.92f, 0.92f, 1.0f);

    /// <summary>
    /// Top and bottom pairs are fed into a four-corner VertexGradient, with both top corners
    /// getting the top colour and both bottom corners the bottom colour.
    /// </summary>
    public static readonly Color32 YOU_WIN_BG_COLOR_TOP = new Color32(116, 227, 112, 255);
    public static readonly Color32 YOU_WIN_BG_COLOR_BOTTOM = new Color32(82, 158, 99, 255);
    public static readonly Color32 YOU_WIN_SHADOW_COLOR = new Color32(54, 101, 54, 255);

    public static readonly Color32 HARD_LUCK_BG_COLOR_TOP = new Color32(217, 117, 107, 255);
    public static readonly Color32 HARD_LUCK_BG_COLOR_BOTTOM = new Color32(188, 77, 87, 255);
    public static readonly Color32 HARD_LUCK_SHADOW_COLOR = new Color32(105, 41, 39, 255);

    /// <summary>
    /// An alpha of 217 out of 255 leaves the non-solo background about 85% opaque over whatever
    /// lies behind the popup.
    /// </summary>
    private static readonly Color32 BG_COLOR_NORMAL = new Color32(24, 15, 46, 217);
    /// <summary>
    /// White leaves the solo-series sprite's own colours unchanged, because an Image's colour tints
    /// its sprite.
    /// </summary>
    private static readonly Color32 BG_COLOR_SOLO_SERIES = new Color32(255, 255, 255, 255);

    private readonly float INITIAL_ANIM_WAIT_TIME = 0.2f;
    private readonly float MAIN_CONTENT_SCALE_TIME = 0.4f;
    private readonly float MAIN_CONTENT_FADE_TIME = 0.2f;
    private readonly float BG_FADE_TIME = 0.15f;
    private readonly float NEXT_BUTTON_FADE_TIME = 0.3f;
    private readonly float WIN_LOSE_TEXT_SCALE_TIME = 0.25f;
    private readonly float SHINE_EFFECT_FINAL_X_POS = 658.0f;
    private readonly float SHINE_EFFECT_MOVE_TIME = 1.5f;

    /// <summary>
    /// Starting values for the pop-in: content grows from 0.8 to 1 with an overshoot. On the normal
    /// path the win/lose text shrinks from 1.3 to 0.85; on the leaderboard path it is reset to 1
    /// and then shrinks to 0.85.
    /// </summary>
    private readonly Vector3 MAIN_CONTENT_INITIAL_SCALE = new Vector3(0.8f, 0.8f, 1.0f);
    private readonly Vector3 WIN_LOSE_INITIAL_SCALE = new Vector3(1.3f, 1.3f, 1.0f);
    private readonly Vector3 WIN_LOSE_FINAL_SCALE = new Vector3(0.85f, 0.85f, 1.0f);

    [Space]
    [Header("Main Content")]
    [SerializeField] private WELRERENText playerScore;
    [SerializeField] private WELRERENText opponentScore;
    [SerializeField] private GameObject profileSection;
    [SerializeField] private GameObject resignPanel;
    [SerializeField] private WELRERENText resignText;
    [SerializeField] private WELRERENText playerWinGameCount;
    [SerializeField] private WELRERENText opponentWinGameCount;
    [SerializeField] private GameObject versusStatsSection;
    [SerializeField] private ProfileImage playerProfileImage;
    [SerializeField] private ProfileImage opponentProfileImage;
    [SerializeField] private TextMeshProUGUI winLoseTextShadow;
    [SerializeField] private TextMeshProUGUI winLoseTextBG;
    [SerializeField] private TextMeshProUGUI winLoseTextMain;
    
    [SerializeField] private GameObject _winnerRibbon;
    [SerializeField] private GameObject _reviewButtonObj;
    [SerializeField] private GameObject _shareButtonObj;
    [SerializeField] private GameObject _homeButtonObj;
    [SerializeField] private GameObject _chatIcon;
    [SerializeField] private GameObject _chatIconJewelNotif;
    
    
    [Space]
    [Header("Next/New Game Button")]
    [SerializeField] private GameObject nextGameButton;
    [SerializeField] private TextMeshProUGUI nextGameButtonText;
    [SerializeField] private GameObject _rematchButton;
    
    
    [Space]
    [Header("SoloSeries Continue Game Button")]
    [SerializeField] private GameObject continueGameButton;
    [SerializeField] private TextMeshProUGUI continueGameButtonText;
    
    [Space]
    [Header("Coin grant reward related variables")]
    [SerializeField] private CoinsCounter coinsCounter;
    [SerializeField] private CanvasGroup coinStackForReward; 
    [SerializeField] private UnityEngine.UI.Image coinStackImage;
    [SerializeField] private TMP_Text coinRewardText;
    [SerializeField] private GameObject _coinStackTickImage;
    [SerializeField] private GameObject _coinStackHolder;
    [SerializeField] private Transform _coinBurstAnimInstantiateTrasnform;

    [Space]
    [Header("Animation related variables")]
    [SerializeField] private CanvasGroup bgCanvasGroup;
    [SerializeField] private CanvasGroup contentCanvasGroup;
    [SerializeField] private CanvasGroup contentButtonsCanvasGroup;
    [SerializeField] private CanvasGroup bottomButtonsCanvasGroup;
    [SerializeField] private CanvasGroup soloSeriesbottomButtonsCanvasGroup;
    [SerializeField] private GameObject youWinParticles;
    [SerializeField] private GameObject youWinParticlesLate;
    [SerializeField] private GameObject shineEffect;

    /// <summary>
    /// These four anchors are used only when the leaderboard popup came first. The text and the
    /// profile section are parented under the two initial transforms, then moved to the world
    /// positions of the two final transforms.
    /// </summary>
    [SerializeField] private Transform winLoseInitialTransformWhenComingFromLeaderboardPopup;
    [SerializeField] private Transform profileSectionInitialTransformWhenComingFromLeaderboardPopup;
    [SerializeField] private Transform winLoseFinalTransformWhenComingFromLeaderboardPopup;
    [SerializeField] private Transform profileSectionFinalTransformWhenComingFromLeaderboardPopup;
    
    
    [Space]
    [Header("Watch to earn")]
    [SerializeField] private Button w2EButton;
    [SerializeField] private TMP_Text w2eButtonText;

    [Space]
    [Header("BACKGROUND SETUP")]
    [SerializeField] private WELRERENImage _backgroundImage;
    /// <summary>
    /// Supplies the background sprite for SOLO_BOT games; other game types clear the sprite.
    /// </summary>
    [SerializeField] private AssetBundleReference<Sprite> _soloSeriesBackgroundAssetBundleReference;

    /// <summary>
    /// Both fields are set once in Initialize and read by almost every setup method and click
    /// handler.
    /// </summary>
    private MultiPlayerGame _multiPlayerGame;
    private MultiPlayerGame.GameCompletionType _completionType;

    /// <summary>
    /// Set when the sequence is built and cleared by its OnKill callback, so DoBeforeHide only
    /// kills a sequence that is still live.
    /// </summary>
    private bool animationInProgress;
    private Sequence animationSequence;
    private bool nextButtonFadeInProgress;
    private Tween nextButtonFadeTween;
    private Tween nextButtonScaleTween;

    private Tween w2eButtonScaleTween;
    /// <summary>
    /// Written in CheckAndSetRewardValues and CheckAndShowW2EButton and read later by the setup
    /// methods, the animation, the telemetry in PostShow and the next-button animation.
    /// </summary>
    private bool shouldShowReward = false;
    private bool shouldShowW2EButton = false;

    /// <summary>
    /// True only on the first view of a plain WON or LOST result while a leaderboard is active. It
    /// switches ShowAnimation to the path that slides the text and profile from leaderboard
    /// positions.
    /// </summary>
    private bool wasLeaderboardPopupShown;
    
    private readonly Vector3 BUTTON_SCALE = new Vector3(1.1f, 1.1f, 1.0f);

    private Sprite coinStackSprite;

    /// <summary>
    /// The sprite is loaded lazily from the common bundle on first access and cached in the backing
    /// field; later reads reuse it unless the cached value is null.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite) WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, COIN_STACK_SPRITE_NAME, "common");
            }

            return coinStackSprite;
        }
    }

    /// <summary>
    /// Rebuilt from scratch by CheckAndMakeNextGamesList each time the next-game label is set or
    /// the continue button is pressed.
    /// </summary>
    private List<MultiPlayerGame> _nextGamesList = new List<MultiPlayerGame>();
    
    /// <summary>
    /// parameters[0] must be a GameCompletionType and parameters[1] a MultiPlayerGame; any other
    /// layout fails at the casts.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        _completionType = (MultiPlayerGame.GameCompletionType) parameters[0];
        _multiPlayerGame = (MultiPlayerGame) parameters[1];
        wasLeaderboardPopupShown = false;

        // The view count is expected to be 0 here, the value before PostShow adds one, so the
        // leaderboard transition happens only on the first showing.
        if (_multiPlayerGame.CurrentPlayer.PlayerResultScreenView == 0 && LeaderBoardDataManager.Instance.IsLeaderBoardActive() &&
            (_completionType == MultiPlayerGame.GameCompletionType.WON || _completionType == MultiPlayerGame.GameCompletionType.LOST))
        {
            wasLeaderboardPopupShown = true;
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // Incrementing before CheckAndSetRewardValues means the first showing sees a count of 1,
        // which still passes the reward check of at most 1. A second showing sees 2, so the coin
        // reward is not shown again.
        if (_multiPlayerGame != null)
        {
            _multiPlayerGame.CurrentPlayer.PlayerResultScreenView++;
            _multiPlayerGame.SetCurrentGameAsCompleted(true);
        }

       
        
        // Sets reward and shouldShowReward, which the next call and ShowAnimation depend on, so
        // this call has to stay first.
        CheckAndSetRewardValues();
        SetupCoinStackAndRewardObj();
        SetupHomeButton();
        SetupBackgroundImage();
        SetupContentButtons();
        
        SetupScore();
        SetupWinLooseText();
        SetupProfileSection();
        SetupResignPanel();
        SetupVersusStatsSection();
        SetupProfileImage();
        SetupWinnerRibbon();
        CheckAndShowW2EButton();
        ShowAnimation();
        CheckAndShowRematchButton();
        

        // Invoke finds the method by its string name after NEXT_GAME_BUTTON_SHOW_TIME seconds, so
        // renaming either target method silently stops the button from appearing.
        if (_multiPlayerGame is SoloMultiPlayerGame)
        {
            Invoke("SetupSoloSeriesContinueButton", NEXT_GAME_BUTTON_SHOW_TIME);
        }
        else
        {
            Invoke("SetupNextGameButton", NEXT_GAME_BUTTON_SHOW_TIME);
        }
        
        PlaySound();

        // This local shadows the reward field and holds the watch-to-earn amount, computed the
        // same way as in CheckAndShowW2EButton, only for the telemetry below.
        int reward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        reward = Economy.Instance.GetValueForNewEconomy(reward);
        
        bool w2eButtonAvailable = reward > 0 && GamesAdsManager.instance.CanShowRewardedVideoAd();
        string adResult = "";
        string screenName = "game_over";
        // The ad-result label is left empty for SOLO_BOT games. Otherwise it is "-1" on repeat
        // views, "1" on a first view when a reward is shown and a rewarded video can play, and "0"
        // in every other first-view case.
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            screenName = "game_over_solo";
        }
        else
        {
            if (_multiPlayerGame.CurrentPlayer.PlayerResultScreenView > 1)
            {
                adResult = "-1";
            }
            else
            {
                adResult = shouldShowReward && w2eButtonAvailable ? "1" : "0";
            }
        }
        
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", screenName, Track.VIEW, adResult, _multiPlayerGame.GetOpponentRefIdForTracking());
        
        // Only an experiment value of 0 re-initialises the original bottom HUD; any other value
        // uses the V2 HUD.
        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.RaiseOnReInitGameboardBottomHud(_multiPlayerGame, true);
        }
        else
        {
            GameBoardBottomHudV2.RaiseOnReInitGameboardBottomHud(_multiPlayerGame, true);
        }
        
        CheckAndShowChatIcon();
    }

    private void CheckAndShowRematchButton()
    {
        // The rematch button is hidden only for games on the Gb1 grid.
        _rematchButton.SetActive(_multiPlayerGame.GridType != MultiPlayerGame.GameboardGridType.Gb1);
    }

    /// <summary>
    /// Kills the intro sequence and the button tweens so none keep running on a hidden popup. It
    /// also unsubscribes the rewarded-video handlers added in W2EButtonClicked, so a later ad
    /// result cannot reach this screen.
    /// </summary>
    public override void DoBeforeHide()
    {
        if (animationInProgress)
        {
            animationSequence.Kill();
        }

        if (nextButtonFadeInProgress)
        {
            nextButtonFadeTween.Kill();
        }

        if (nextButtonScaleTween != null && nextButtonScaleTween.IsPlaying())
        {
            nextButtonScaleTween.Kill();
        }

        if (w2eButtonScaleTween != null)
        {
            w2eButtonScaleTween.Kill();
        }
        
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
    }

    private void PlaySound()
    {
        // WON_BY_DECLINE counts as a win for the sound, although the win text and particles only
        // react to WON, WON_BY_RESIGN and WON_BY_TIMEOUT.
        if (_completionType == MultiPlayerGame.GameCompletionType.WON ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_DECLINE ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT)
        {
            SoundController.instance.PlayWinSound();
        }
        else
        {
            SoundController.instance.PlayLossSound();
        }
    }

    //set the variables related to reward for game complete
    private void CheckAndSetRewardValues()
    {
        shouldShowReward = false;
        // Only plain WON or LOST results grant the completion reward; resign, timeout and decline
        // results never set shouldShowReward.
        if (_completionType == MultiPlayerGame.GameCompletionType.WON || _completionType == MultiPlayerGame.GameCompletionType.LOST)
        {
            if (_multiPlayerGame != null && _multiPlayerGame.CurrentPlayer.PlayerResultScreenView <= 1)
            {
                // Picks the configured win or loss amount and converts it through the economy, for
                // example a won value of 20 converted to whatever GetValueForNewEconomy returns. A
                // converted value of 0 or less hides the reward.
                reward = (_completionType == MultiPlayerGame.GameCompletionType.WON)
                    ? RuntimeWrapper.GameCompleteReward.won
                    : RuntimeWrapper.GameCompleteReward.loss;

                reward = Economy.Instance.GetValueForNewEconomy(reward);

                shouldShowReward = reward > 0;
            }
        }
    }

    /// <summary>
    /// The completion reward shared by CheckAndSetRewardValues, CheckAndShowCoinGrantAnimation and
    /// the coin burst callback. Several methods declare a local named reward that hides this field.
    /// </summary>
    private int reward = 0;

    private void ShowAnimation()
    {
        coinStackImage.sprite = CoinStackSprite;

        contentCanvasGroup.transform.localScale = MAIN_CONTENT_INITIAL_SCALE;
        winLoseTextShadow.transform.localScale = WIN_LOSE_INITIAL_SCALE;

        // On the leaderboard path the win/lose text and the profile section are reparented under
        // the initial anchors at unit scale and zero offset, so the tweens below start exactly
        // where the leaderboard left them.
        if (wasLeaderboardPopupShown)
        {
            winLoseInitialTransformWhenComingFromLeaderboardPopup.gameObject.SetActive(true);
            profileSectionInitialTransformWhenComingFromLeaderboardPopup.gameObject.SetActive(true);
            winLoseTextShadow.transform.SetParent(winLoseInitialTransformWhenComingFromLeaderboardPopup);
            winLoseTextShadow.transform.localPosition = Vector3.zero;
            winLoseTextShadow.transform.localScale = Vector3.one;
            profileSection.transform.SetParent(profileSectionInitialTransformWhenComingFromLeaderboardPopup);
            profileSection.transform.localPosition = Vector3.zero;
            profileSection.transform.localScale = Vector3.one;
        }
        else
        {
            // On the normal path the text stays hidden until a callback shows it when the content
            // has finished scaling.
            winLoseTextShadow.gameObject.SetActive(false);
        }

        // SOLO_BOT games start with the background fully visible; every other type starts it
        // transparent and fades it in during the sequence.
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            bgCanvasGroup.alpha = 1.0f;
        }
        else
        {
            bgCanvasGroup.alpha = 0f;
        }
        
        contentCanvasGroup.alpha = 0f;
        contentButtonsCanvasGroup.alpha = 0f;
        // Ignoring parent groups keeps the content buttons at their own alpha of 0 while the
        // parent content fades in, so they can appear later on their own schedule.
        contentButtonsCanvasGroup.ignoreParentGroups = true;

        animationSequence = DOTween.Sequence();
        animationInProgress = true;

        // The sequence is still empty, so this only adds a 0.2 second lead-in. The Insert calls
        // below use absolute times measured from the start of the sequence.
        animationSequence.PrependInterval(INITIAL_ANIM_WAIT_TIME);

        // Content scales from 0.8 to 1 over 0.2–0.6 s with an overshoot and fades in over 0.2–0.4
        // s, because the fade reuses the wait time as its duration.
        animationSequence.Insert(INITIAL_ANIM_WAIT_TIME, contentCanvasGroup.transform.DOScale(Vector3.one, MAIN_CONTENT_SCALE_TIME).SetEase(Ease.OutBack));
        animationSequence.Insert(INITIAL_ANIM_WAIT_TIME, contentCanvasGroup.DOFade(1.0f, INITIAL_ANIM_WAIT_TIME));

        float coinStackForRewardFadeOutTime = 1.1f;

        // The coin grant starts at 0.2 + 0.4 = 0.6 s, when the content has finished scaling; it
        // adds nothing if no reward is shown.
        CheckAndShowCoinGrantAnimation(animationSequence, INITIAL_ANIM_WAIT_TIME + MAIN_CONTENT_SCALE_TIME);

        if (_multiPlayerGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT)
        {
            // For non-solo games the background fades in over 0.4–0.55 s.
            animationSequence.Insert(MAIN_CONTENT_SCALE_TIME, bgCanvasGroup.DOFade(1.0f, BG_FADE_TIME));
        }
        
        if (wasLeaderboardPopupShown)
        {
            // The text and the profile section slide to the final anchors over 0.2–0.55 s while
            // the text shrinks to 0.85.
            animationSequence.Insert(INITIAL_ANIM_WAIT_TIME, winLoseTextShadow.transform.DOMove(winLoseFinalTransformWhenComingFromLeaderboardPopup.position, 0.35f).SetEase(Ease.InOutCubic));
            animationSequence.Insert(INITIAL_ANIM_WAIT_TIME, winLoseTextShadow.transform.DOScale(WIN_LOSE_FINAL_SCALE, 0.35f).SetEase(Ease.InOutCubic));
            animationSequence.Insert(INITIAL_ANIM_WAIT_TIME, profileSection.transform.DOMove(profileSectionFinalTransformWhenComingFromLeaderboardPopup.position, 0.35f).SetEase(Ease.InOutCubic));
        }
        else
        {
            // The text appears at 0.6 s and shrinks from 1.3 to 0.85 by 0.85 s with an overshoot.
            animationSequence.InsertCallback(INITIAL_ANIM_WAIT_TIME + MAIN_CONTENT_SCALE_TIME, () => winLoseTextShadow.gameObject.SetActive(true));
            animationSequence.Insert(INITIAL_ANIM_WAIT_TIME + MAIN_CONTENT_SCALE_TIME, winLoseTextShadow.transform.DOScale(WIN_LOSE_FINAL_SCALE, WIN_LOSE_TEXT_SCALE_TIME).SetEase(Ease.OutBack));
        }

        if (_completionType == MultiPlayerGame.GameCompletionType.WON ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT)
        {
            // Particles and the shine turn on at 0.75 s. The shine then moves to x 658 over
            // 1.0–2.5 s.
            animationSequence.InsertCallback(0.75f, delegate
            {
                youWinParticles.SetActive(true);
                youWinParticlesLate.SetActive(true);
                shineEffect.SetActive(true);
            });
            animationSequence.Insert(1.0f, shineEffect.transform.DOLocalMoveX(SHINE_EFFECT_FINAL_X_POS, SHINE_EFFECT_MOVE_TIME).SetEase((Ease.InOutCubic)));
        }

        // The content buttons fade in over 1.95–2.1 s. At 2.1 s they start following the parent
        // group again, which is fully visible by then.
        animationSequence.Insert(coinStackForRewardFadeOutTime + 0.85f, contentButtonsCanvasGroup.DOFade((1.0f), BG_FADE_TIME));
        animationSequence.InsertCallback((coinStackForRewardFadeOutTime + 0.85f + BG_FADE_TIME), delegate { contentButtonsCanvasGroup.ignoreParentGroups = false; });

        // The "+N" text fades out from 1.95 s. The coin stack then either slides to x 0 at y 282
        // with a tick for SOLO_BOT games, starting at 2.1 s, or fades out alongside the text for
        // other games.
        float fadeOutCoinForRewardStartTime = coinStackForRewardFadeOutTime + 0.85f;
        animationSequence.Insert(fadeOutCoinForRewardStartTime, coinRewardText.DOFade(0.0f, BG_FADE_TIME));
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            float yPositionAfterAnimation = 282f;
            float coinStackMoveAnimTime = fadeOutCoinForRewardStartTime + BG_FADE_TIME;
            animationSequence.Insert(coinStackMoveAnimTime, coinStackImage.GetComponent<RectTransform>().DOAnchorPos(new Vector3(0.0f, yPositionAfterAnimation, 0.0f), BG_FADE_TIME));
            animationSequence.InsertCallback(coinStackMoveAnimTime, delegate { _coinStackTickImage.SetActive(true); });
        }
        else
        {
            animationSequence.Insert(fadeOutCoinForRewardStartTime, coinStackImage.DOFade(0.0f, BG_FADE_TIME));
        }

        // DOTween fires OnKill both when DoBeforeHide kills the sequence and when it completes and
        // is auto-killed. Either way the flag clears and the coin display refreshes.
        animationSequence.OnKill(delegate
        {
            animationInProgress = false;
            CoinsCounter.RaiseOnRefreshEconomy();
        });
    }

    /// <summary>
    /// Adds the coin-stack fade and the counter burst to the given sequence at the given time; it
    /// adds nothing when no reward is shown.
    /// </summary>
    private void CheckAndShowCoinGrantAnimation(Sequence sequence, float coinGrantAnimTime)
    {
        if (!shouldShowReward)
        {
            return;
        }

        coinStackForReward.gameObject.SetActive(true);
        coinRewardText.text = COIN_REWARD_STR.Replace("%COINS%", reward.ToString());
        
        // The counter starts from the balance before this reward so the burst appears to add it,
        // for example 500 total coins and a 20 reward start the counter at 480. A completed solo
        // series also subtracts the series reward: with 50 more the counter starts at 430.
        var coinsBeforeRewardGrant = Economy.instance.TotalCoins - reward;
        if ((_multiPlayerGame is SoloMultiPlayerGame) && SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            coinsBeforeRewardGrant -= SoloSeriesManager.instance.GetRewardValue();
        }

        sequence.Insert(coinGrantAnimTime, coinStackForReward.DOFade(1.0f, NEXT_BUTTON_FADE_TIME));
        sequence.InsertCallback(coinGrantAnimTime, delegate
        {
            // The callback runs when the sequence reaches the grant time. It starts the counter at
            // the pre-grant value, plays the burst from the burst transform, and finally refreshes
            // the display to the pre-grant value plus this reward.
            coinsCounter.Init(coinsBeforeRewardGrant);
            coinsCounter.gameObject.SetActive(true);
            CoinsCounter.RaiseCoinBurstAnimation(reward, _coinBurstAnimInstantiateTrasnform.position, coinsCounter, () => { CoinsCounter.RaiseOnRefreshEconomy(true, coinsBeforeRewardGrant + reward); });
        });

        coinGrantAnimTime = 1.0f;
    }

    private void SetupResignPanel()
    {
        // The resign panel is handled only when RoundNo is 0 or less; for later rounds its current
        // state is left as it is.
        if (_multiPlayerGame.RoundNo > 0)
        {
            return;
        }

        if (_completionType == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN)
        {
            resignPanel.SetActive(true);
            // Shows the opponent's first name followed by " Resigned".
            resignText.text = Util.GetFirstName(_multiPlayerGame.OpponentPlayer.PlayerName) + RESIGN_TEXT;
        }
        else if (_completionType == MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN)
        {
            resignPanel.SetActive(true);
            resignText.text = "You Resigned";
        }
        else
        {
            resignPanel.SetActive(false);
        }
    }

    private void SetupScore()
    {
        if (_multiPlayerGame != null)
        {
            playerScore.text = _multiPlayerGame.CalculateOverallScore(_multiPlayerGame.CurrentPlayer).ToString();
            opponentScore.text = _multiPlayerGame.CalculateOverallScore(_multiPlayerGame.OpponentPlayer).ToString();
        }
    }

    private void SetupWinLooseText()
    {
        // Setup win lose text based on completion type
        if (_completionType == MultiPlayerGame.GameCompletionType.WON ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
            _completionType == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT)
        {
            // The background, shadow and main texts all receive the same string, and only the main
            // text's font size changes per outcome.
            winLoseTextBG.text = winLoseTextShadow.text = winLoseTextMain.text = "YOU WIN!";
            winLoseTextMain.fontSize = MAIN_TEXT_WIN_FONT_SIZE;
            winLoseTextShadow.color = YOU_WIN_SHADOW_COLOR;
            winLoseTextBG.colorGradient = new VertexGradient(YOU_WIN_BG_COLOR_TOP, YOU_WIN_BG_COLOR_TOP, YOU_WIN_BG_COLOR_BOTTOM, YOU_WIN_BG_COLOR_BOTTOM);
        }
        else if (_completionType == MultiPlayerGame.GameCompletionType.LOST ||
                 _completionType == MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN ||
                 _completionType == MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT)
        {
            winLoseTextBG.text = winLoseTextShadow.text = winLoseTextMain.text = "HARD LUCK!";
            winLoseTextMain.fontSize = MAIN_TEXT_LOSE_FONT_SIZE;
            winLoseTextShadow.color = HARD_LUCK_SHADOW_COLOR;
            winLoseTextBG.colorGradient = new VertexGradient(HARD_LUCK_BG_COLOR_TOP, HARD_LUCK_BG_COLOR_TOP, HARD_LUCK_BG_COLOR_BOTTOM, HARD_LUCK_BG_COLOR_BOTTOM);
        }
    }

    private void SetupProfileSection()
    {
        profileSection.SetActive(true);
    }

    private void SetupVersusStatsSection()
    {
        // The method exits when the stats manager is missing, when no stats exist for the
        // opponent, or when the game is SOLO_BOT. Otherwise the win counts appear only for rounds
        // above 0, the opposite of the resign panel's rule.
        if (VersusStatsDataManager.instance == null || VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_multiPlayerGame.GetOpponentRefId()) == null)
        {
            return;
        }
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            return;
        }
            
        VersusStats versusStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(_multiPlayerGame.GetOpponentRefId());

        if (_multiPlayerGame.RoundNo > 0)
        {
            versusStatsSection.SetActive(true);
            playerWinGameCount.text = versusStats.PlayerWins.ToString();
            opponentWinGameCount.text = versusStats.OpponentWins.ToString();
        }
    }

    private void SetupProfileImage()
    {
        // Each image is set up only when its profile is found; a missing profile leaves that image
        // as it was.
        ProfileData playerProfile = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
        ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(_multiPlayerGame.GetOpponentRefId());

        if (playerProfile != null)
        {
            playerProfileImage.Setup(playerProfile, false);
        }
        
        if (opponentProfile != null)
        {
            opponentProfileImage.Setup(opponentProfile, false);
        }
    }
    
    private void CheckAndShowW2EButton()
    {
        // FTUE games always hide the watch-to-earn button before any ad or reward checks.
        if (_multiPlayerGame.IsFTUEGame)
        {
            w2EButton.gameObject.SetActive(false);
            return;
        }

        bool adsAvailable = GamesAdsManager.instance.CanShowRewardedVideoAd();
        int reward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        reward = Economy.Instance.GetValueForNewEconomy(reward);
        w2eButtonText.text = W2E_BUTTON_STR.Replace("%COINS%", reward.ToString());

        // The button qualifies once the player has played more games than the configured
        // threshold, or while the coin balance is below the swap maximum. It is shown only if a
        // rewarded video can also play.
        shouldShowW2EButton = Game.GameInstance.TotalGamesPlayed > RuntimeWrapper.GamesToPlayBeforeW2EShown ||
                              Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap;

        w2EButton.gameObject.SetActive(adsAvailable && shouldShowW2EButton);
        // IsW2EOptimisationEnabled returns false, so this pulsing tween is not created as the code
        // stands.
        if (IsW2EOptimisationEnabled && shouldShowW2EButton)
        {
            w2eButtonScaleTween = w2EButton.gameObject.transform.DOScale(BUTTON_SCALE, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    private void SetupSoloSeriesContinueButton()
    {
        soloSeriesbottomButtonsCanvasGroup.gameObject.SetActive(true);
    }

    private void SetupNextGameButton()
    {
        // The label depends on whether any playable your-move game exists: "Next Game" if one
        // does, "New Game" if none.
        CheckAndMakeNextGamesList();

        if (_nextGamesList.Count > 0)
        {
            nextGameButtonText.text = NEXT_GAME_TEXT;
        }
        else
        {
            nextGameButtonText.text = NEW_GAME_TEXT;
        }

        PlayNextGameButtonAnimation();
    }

    private void PlayNextGameButtonAnimation(bool forcePlayScaleAnimation = false)
    {
        // SOLO_BOT games never get the bottom buttons. This checks the game type, while PostShow
        // chose this path by the game's class.
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            return;
        }
        
        bottomButtonsCanvasGroup.alpha = 0f;
        bottomButtonsCanvasGroup.gameObject.SetActive(true);
        nextButtonFadeInProgress = true;

        nextButtonFadeTween = bottomButtonsCanvasGroup.DOFade(1.0f, NEXT_BUTTON_FADE_TIME);

        // A forced replay first kills the existing pulses so the new next-button pulse does not
        // run on top of them.
        if (forcePlayScaleAnimation)
        {
            if (nextButtonScaleTween != null)
            {
                nextButtonScaleTween.Kill();
            }

            if (w2eButtonScaleTween != null)
            {
                w2eButtonScaleTween.Kill();
            }
        }

        GameObject scaleAnimObj = nextGameButton;
        
        // When the opponent's chat has unread messages the rematch button pulses instead of the
        // next-game button.
        Chat chat = ChatManager.instance.GetChatObj(_multiPlayerGame.GetOpponentRefId());
        if (chat != null && chat.ChatLocalData.UnreadCount > 0)
        {
            scaleAnimObj = _rematchButton;
        }
        
        // With the optimisation off, the target pulses right away between scale 1 and 1.1 every
        // 0.5 s, looping forever until killed.
        if (!IsW2EOptimisationEnabled || !shouldShowW2EButton)
        {
            nextButtonScaleTween = scaleAnimObj.transform.DOScale(BUTTON_SCALE, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            //this is done so that the scaling for w2e does not conflict with the next/new game
            
            nextButtonScaleTween = scaleAnimObj.transform.DOScale(BUTTON_SCALE, 0.5f).SetLoops(-1, LoopType.Yoyo)
                .SetDelay(forcePlayScaleAnimation ? 0.0f : NEXT_GAME_BUTTON_SHOW_TIME * 5.0f).OnStart(() =>
                {
                    if (w2eButtonScaleTween != null)
                    {
                        w2eButtonScaleTween.Kill();
                    }
                });
        }
    }

    private bool IsW2EOptimisationEnabled => false;

    private void CheckAndMakeNextGamesList()
    {
        // The list keeps the order of the your-move list, and NextGameButtonClicked opens its
        // first entry.
        _nextGamesList.Clear();

        if (MultiplayerGameDataManager.instance != null)
        {
            if (MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.YOUR_MOVE))
            {
                List<MultiPlayerGame> yourMoveList = MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE];

                for (int i = 0; i < yourMoveList.Count; i++)
                {
                    // Offline games are skipped. Only non-null games whose current player has
                    // accepted the game are added.
                    if (MultiplayerGameDataManager.instance.IsGameOffline(yourMoveList[i]))
                    {
                        continue;
                    }

                    if (yourMoveList[i] != null && yourMoveList[i].CurrentPlayer != null && yourMoveList[i].CurrentPlayer.AcceptedGame)
                    {
                        _nextGamesList.Add(yourMoveList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records a close event, then defers to the back-button handler, which this class overrides
    /// with an empty body.
    /// </summary>
    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over", "close");

        HardwareBackButtonPressed();
    }

    public void SoloSeriesContinueButtonClicked()
    {
        if (_multiPlayerGame is SoloMultiPlayerGame)
        {
            SoloSeriesUIController.instance.ShowSoloSeriesScreen();
        }
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over_solo", "continue");
    }

    public void ContinueButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The list is rebuilt at click time, so the choice between next and new game follows the
        // current game list even if it changed after the label was set.
        CheckAndMakeNextGamesList();

        string continueIntent = "";
        
        if (_nextGamesList.Count > 0)
        {
            NextGameButtonClicked();
            continueIntent = "next_game";
            
        }
        else
        {
            NewGameButtonClicked();
            continueIntent = "new_game";
        }
        
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over", continueIntent);
    }
    
    private void NextGameButtonClicked()
    {
        // Called only when the list has at least one entry, so index 0 is always present.
        MultiPlayerGame mpGame = _nextGamesList[0];
        GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
    }

    private void NewGameButtonClicked()
    {
        if (MultiplayerGameDataManager.instance != null)
        {
            CheckAndStartNewGame();
        }
    }
    
    //if instantbot games started from game over is less than RuntimeWrapper.GameOverScreenInstantBotStartCount
    //start instant bot game
    //else start game with best match
    private void CheckAndStartNewGame()
    {
        // For example, with a limit of 3 and 2 starts today, this start is an instant bot game and
        // the count becomes 3; the next press goes to best-match instead. The timestamp is written
        // alongside the count.
        if (Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday < RuntimeWrapper.GameOverScreenInstantBotStartCount)
        {
            Game.GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated = PSUtil.GetCurrentTimestamp();
            Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday++;

            StartInstantBotGame();
        }
        else
        {
            StartGameWithBestMatch();
        }
    }

    private void StartInstantBotGame()
    {
        // If no bot profile is available, no game is created and the click has no effect.
        ProfileData profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (profileData != null)
        {
            string invitationIntent = "new_game";
            string screenOrigin = "game_over";
            string additionalInfo = "instant_bot";
            MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, invitationIntent, screenOrigin, additionalInfo);
        }
    }
    
    private void StartBotResponseProbabilityBotGame()
    {

        ProfileData profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();

        if (profileData != null)
        {
            string invitationIntent = "new_game";
            string screenOrigin = "game_over";
            string type = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(profileData.RefId);
            
            MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, true, invitationIntent, screenOrigin, type);
        }
    }
    
    private void StartGameWithBestMatch()
    {
        // The list is walked in order. Null entries and bot ids are skipped, a real game starts
        // with the first human profile, and the method returns. If no human is found, it falls
        // back to a long bot game.
        List<ProfileData> localBestMatchProfileList = new List<ProfileData>(RandomPlayersDataManager.instance.GetLocalBestMatchList(false));

        if (localBestMatchProfileList != null)
        {
            if (localBestMatchProfileList.Count >= 0)
            {
                for (int i = 0; i < localBestMatchProfileList.Count; i++)
                {
                    ProfileData profileData = localBestMatchProfileList[i];
                    if (profileData != null)
                    {
                        if (Util.IsBotRefid(profileData.RefId))
                        {
                            continue;
                        }

                        string invitationIntent = "new_game";
                        string screenOrigin = "game_over";
                        string method = "random";
                        MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, invitationIntent, screenOrigin, method);
                        return;
                    }
                }
            }
        }

        StartLongBotGame();
    }
    
    private void StartLongBotGame()
    {
        ProfileData profileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (profileData != null)
        {
            string invitationIntent = "new_game";
            string screenOrigin = "game_over";
            string additionalInfo = "multi_bot";
            MultiPlayerGame.CreateNewGame(profileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_LONG, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, invitationIntent, screenOrigin, additionalInfo);
        }
    }

    public void RematchButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        
        // An offline device gets an in-game notification and no game is created.
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

        // The opponent profile is looked up by player id; if it is missing, the rematch stops
        // silently without tracking.
        ProfileData opponentProfile = ProfileManager.profileManager.GetProfile(_multiPlayerGame.OpponentPlayer.PlayerId);

        if (opponentProfile == null)
        {
            return;
        }
        
        Track.TrackCounter(Track.GAME, _multiPlayerGame.GetGameIdForTracking(), "rematch", "game_over", "", "", _multiPlayerGame.GetOpponentRefIdForTracking());
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over", "rematch");
        
        string invitationIntent = "rematch";
        string screenOrigin = "game_over";
        string type = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_multiPlayerGame.GetOpponentRefIdForTracking());
        // The game type follows the stored profile's bot flag. The grid stays default and the bot
        // type NONE unless the FTUE branch below matches one of its three ids.
        MultiPlayerGame.GameType gameType = (opponentProfile.IsBot ? MultiPlayerGame.GameType.BOT : MultiPlayerGame.GameType.REAL);
        MultiPlayerGame.GameboardGridType gridType = MultiPlayerGame.GameboardGridType.GbDefault;
        MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.NONE;
        if (_multiPlayerGame.IsFTUEGame)
        {
            //For FTUE rematch with all three game types should be Instant Bot 
            string opponentRefId = opponentProfile.RefId;
            switch (opponentRefId)
            {
                case "%BOT%^1":
                    gridType = MultiPlayerGame.GameboardGridType.Gb1;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^2":
                    gridType = MultiPlayerGame.GameboardGridType.Gb2;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
                case "%BOT%^3":
                    gridType = MultiPlayerGame.GameboardGridType.Gb3;
                    botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
                    break;
            }
        }
        // Any opponent id outside the three listed keeps the default grid and NONE bot type, even
        // in an FTUE game.
        MultiPlayerGame.CreateNewGame(opponentProfile, gameType, botGameType, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, gridType, false, false, invitationIntent, screenOrigin, type);

        // A rematch of an instant bot game counts against the same daily budget as the instant bot
        // starts in CheckAndStartNewGame.
        if (_multiPlayerGame.Bot && _multiPlayerGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
        {
            Game.GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated = PSUtil.GetCurrentTimestamp();
            Game.GameInstance.InstantBotGamesStartedFromGameOverScreenToday++;
        }

        CheckHide();
    }

    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over", "share");
        Util.ShareTo(PlayerPrefs.GetString("gameover_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ", "", "", "game_over");
    }

    public void AddFriendClicked()
    {
    }

    public void HomeButtonClicked()
    {
        string screenName = "game_over";
        // SOLO_BOT games are tracked under a separate screen name, the same rule used in PostShow
        // and W2EButtonClicked.
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            screenName = "game_over_solo";
        }
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", screenName, "home");
        UIController.instance.ShowHomeScreen();
    }

    public void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        
        Track.TrackCounter(Track.DIALOG, "", "", "w2e", "click", Track.GAME_OVER);
        string counterString = "game_over";
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            counterString = "game_over_solo";
        }
        
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", counterString, "w2e", _multiPlayerGame.GetOpponentRefIdForTracking());

        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            // The handlers are added on every press that can show an ad, and removed in
            // DoBeforeHide. Any earlier subscription is removed first, so a second press never
            // leaves them added twice.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            // The button stays disabled until RewardedVideoClosed re-enables it, so repeated taps
            // cannot request more ads while one is open. The "success" counter is recorded when
            // the ad is requested.
            w2EButton.interactable = false;
            Track.TrackCounter(Track.DIALOG, "", "", "w2e", "success", Track.GAME_OVER);
        }
        else
        {
            Track.TrackCounter(Track.DIALOG, "", "", "w2e_vna", "view", Track.GAME_OVER);
            Track.TrackCounter(Track.DIALOG, "", "", "w2e", Track.FAILED, Track.GAME_OVER);
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2.0f);
        }
    }

    private void RewardedVideoWatched()
    {
        // The button is hidden for the rest of this popup. The amount is recomputed with the same
        // formula as the label, so the label and the grant match.
        w2EButton.gameObject.SetActive(false);

        int reward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        reward = Economy.Instance.GetValueForNewEconomy(reward);
        Economy.instance.AddCoins(reward, Economy.EARN, Economy.W2E, Track.GAME_OVER);
        // The burst starts at the coin-stack position and animates into the same counter used by
        // the completion reward.
        CoinsCounter.RaiseCoinBurstAnimation(reward, coinStackForReward.transform.position, coinsCounter, null, true);
        
        Track.TrackCounter(Track.DIALOG, "", "", "w2e", Track.GRANT, Track.GAME_OVER);

        // With the optimisation flag returning false, the next button's pulse is not replayed
        // here.
        if (IsW2EOptimisationEnabled)
        {
            PlayNextGameButtonAnimation(true);
        }
    }
    
    private void RewardedVideoClosed()
    {
        w2EButton.interactable = true;
    }

    private void SetupWinnerRibbon()
    {
        // The parent is chosen from HasUserWon; passing false keeps local values, so the scale and
        // anchored position below are relative to the winner's image.
        Transform winnerProfileImageTransform = _multiPlayerGame.HasUserWon() ? playerProfileImage.transform : opponentProfileImage.transform;
        _winnerRibbon.transform.SetParent(winnerProfileImageTransform, false);
        _winnerRibbon.transform.localScale = WINNER_RIBBON_SCALE;
        _winnerRibbon.GetComponent<RectTransform>().anchoredPosition = WINNER_RIBBON_POSITION;
    }

    private void SetupBackgroundImage()
    {
        if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            _backgroundImage.color = BG_COLOR_SOLO_SERIES;
            _backgroundImage.sprite = _soloSeriesBackgroundAssetBundleReference.GetAsset();
        }
        else
        {
            _backgroundImage.color = BG_COLOR_NORMAL;
            _backgroundImage.sprite = null;
        }
    }

    private void SetupHomeButton()
    {
        _homeButtonObj.SetActive(_multiPlayerGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT);
    }

    private void SetupContentButtons()
    {
        bool shouldShowContentButtons = _multiPlayerGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT;
        _reviewButtonObj.SetActive(shouldShowContentButtons);
        _shareButtonObj.SetActive(shouldShowContentButtons);
    }

    private void SetupCoinStackAndRewardObj()
    {
        // The coin stack image follows shouldShowReward. For SOLO_BOT games the image starts at x
        // -70, y 282 and later slides to x 0 at the same height. For other games it sits at x -81,
        // y 205 and fades out, while its holder is positioned but kept inactive.
        coinStackImage.gameObject.SetActive(shouldShowReward);
        if (shouldShowReward)
        {
            if (_multiPlayerGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
            {
                _coinStackHolder.gameObject.SetActive(true);
                _coinStackHolder.transform.localPosition = new Vector3(0.0f, -154f, 0.0f);
                coinStackImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-70f, 282f);
            }
            else
            {
                _coinStackHolder.gameObject.SetActive(false);
                _coinStackHolder.transform.localPosition = new Vector3(0.0f, -231f, 0.0f);
                coinStackImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-81f, 205f);
            }
        }
        else
        {
            _coinStackHolder.gameObject.SetActive(false);
        }
    }

    private void CheckAndShowChatIcon()
    {
        // The chat icon is hidden for SOLO_BOT games. The unread dot changes only when a chat
        // object exists; otherwise it keeps its previous state.
        _chatIcon.SetActive(_multiPlayerGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT);
        Chat chat = ChatManager.instance.GetChatObj(_multiPlayerGame.GetOpponentRefId());
        if (chat != null)
        {
            _chatIconJewelNotif.SetActive(chat.ChatLocalData.UnreadCount > 0);
        }
    }

    public void ChatButtonClicked()
    {
        // Records the chat event, runs the close path, which records its own close event as well,
        // and then opens the chat screen from the game-over origin.
        Track.TrackCounter(Track.DIALOG, _multiPlayerGame.GetGameIdForTracking(), "", "game_over", "chat", "", _multiPlayerGame.GetOpponentRefIdForTracking());
        CloseButtonClicked();
        ChatUIController.instance.ShowChatScreen(Track.GAME_OVER);
    }
    
    public override void HardwareBackButtonPressed()
    {
    }
}
