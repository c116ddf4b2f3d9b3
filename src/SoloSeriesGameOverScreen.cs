/*
 * Shows the result popup after a solo-series game and plays a chained, timed animation. Background
 * masks close in, both result-card pictures fly in from the board HUD, the result text punches in,
 * the winner tag and coin reward play, and then the series progress strip moves the player's
 * picture toward the next checkpoint or the mystery box. PostShow marks the game completed, fills
 * the widgets from the SoloMultiPlayerGame passed to Initialize, and starts the progress-bar and
 * animation coroutines; each later stage is started by the callback or OnComplete of the stage
 * before it. A static flag, set by OnSoloSeriesLevelComplete before the screen shows and cleared
 * in OnDisable, decides whether a just-finished level is animated on the strip. The watch-to-earn
 * button subscribes to rewarded-ad events and grants coins through the economy when a video is
 * watched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using static MultiPlayerGame;
using StateMachine;
using WellaLor;
using UnityEngine.UI;
using WELREREN;
using ObsaRioMonetization;
using System.Text;
using Firebase.Analytics;
using Firebase;
using UUnits = UnityEngine.Screen;
using ZallaVan;

public class SoloSeriesGameOverScreen : PopupScreen
{
    /// <summary>
    /// Set in Awake and cleared to null in OnDisable.
    /// </summary>
    public static SoloSeriesGameOverScreen instance;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private CoinsCounter _coinsCounter;
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private ProfileImage _oppProfileImage;
    [SerializeField] private WELRERENText _userScore;
    [SerializeField] private WELRERENText _oppScore;
    [SerializeField] private GameOverResultText _gameOverResultText;
    [SerializeField] private GameObject _userWinnerTag;
    [SerializeField] private GameObject _oppWinnerTag;
    [SerializeField] private WELRERENText _coinRewardText;
    [SerializeField] private GameObject _welldoneText;
    [SerializeField] private CanvasGroup _wellDoneTextCanvasGroup;
    [SerializeField] private CanvasGroup _levelTextCanvasGroup;
    [SerializeField] private WELRERENText _levelText;
    [SerializeField] private WELRERENText _w2eButtonText;
    [SerializeField] private GameObject _w2eButton;
    [SerializeField] private CanvasGroup _w2eButtonCanvsGroup;
    [SerializeField] private CanvasGroup _profileSectionCanvasGroup;
    [SerializeField] private Transform _profileSectionTransform;
    [SerializeField] private Transform _profileSectionStartTranformPos;
    [SerializeField] private Transform _profileSectionEndTransformPos;
    [SerializeField] private GameObject _homeButton;
    [SerializeField] private CanvasGroup _homeButtonCanvasGroup;
    [SerializeField] RectTransform _buttonContainerRectTransform;

    [Space]
    [Header("PROFILE IMAGE ANIMATION REFERENCES")]
    [SerializeField] private Transform _userProfileEndTransform;
    [SerializeField] private Transform _oppProfileEndTransform;
    [SerializeField] private CanvasGroup _userNameCanvasGroup;
    [SerializeField] private CanvasGroup _oppNameCanvasGroup;
    [SerializeField] private CanvasGroup _userScoreCanvasGroup;
    [SerializeField] private CanvasGroup _oppScoreCanvasGroup;
    [SerializeField] private CanvasGroup _playerPicCanvasGroup;
    [SerializeField] private CanvasGroup _opponentPicCanvasGroup;

    [Space]
    [Header("BG ANIMATION REFERENCES")]
    [SerializeField] private RectTransform _maskImageLeft;
    [SerializeField] private RectTransform _maskImageRight;

    [Space]
    [Header("RESULT TEXT ANIMATION REFERENCES")]
    [SerializeField] private GameObject _confettiLeft;
    [SerializeField] private GameObject _confettiRight;
    [SerializeField] private GameObject _shine;

    [Space]
    [Header("COIN ANIMATION")]
    [SerializeField] private CanvasGroup _coinRewardContianerCanvasGroup;
    [SerializeField] private Transform _coinsAnimStartPos;
    [SerializeField] private Transform _coinsRewardTextEndTransformPos;

    /// <summary>
    /// One checkpoint per series level by index. Slots beyond the series length are disabled in
    /// SetupProgressBar, and _finalProfilePicPositions uses the same indices for where the player's
    /// picture rests.
    /// </summary>
    [SerializeField] private SoloSeriesCheckPoint[] _soloSeriesCheckPoints;
    [SerializeField] private ProfileImage _playerProfileImage;
    [SerializeField] private RectTransform[] _finalProfilePicPositions;
    [SerializeField] private ProgressBar _progressBar;
    [SerializeField] private CanvasGroup _progressBarCanvasGroup;
    [SerializeField] private RectTransform _blurRectTransform;
    [SerializeField] private SoloSeriesPlayButtonV2 _soloSeriesPlayButton;
    [SerializeField] private RectTransform _mysteryBoxRectTransform;
    [SerializeField] private RectTransform _mysteryBoxProfilePicRectTransform;
    [SerializeField] private CanvasGroup _soloPlayButtonCanvasGroup;
    [SerializeField] private WELRERENImage _mysteryBoxImage;
    [SerializeField] private GameObject _openMysteryBox;
    [SerializeField] private WELRERENImage _mysteryBoxTopCap;
    [SerializeField] private WELRERENImage _mysteryBoxBottomBox;
    [SerializeField] AssetBundleReference<Sprite> _giftBoxAssetBundleReference;
    [SerializeField] AssetBundleReference<Sprite> _openBoxTopAssetBundleReference;
    [SerializeField] AssetBundleReference<Sprite> _openBoxBottomAssetBundleReference;
    /// <summary>
    /// All four channels are zero; assigned as the closed gift box's colour to hide it when the
    /// opened box halves are shown.
    /// </summary>
    Color32 TRANSPARENT_ALPHA = new Color32(0, 0, 0, 0);
    /// <summary>
    /// Computed once in Initialize and reused for the reward, result sound, confetti and winner-tag
    /// choices.
    /// </summary>
    private GameCompletionType _gameCompletionStatus;
    /// <summary>
    /// Coin reward for this game after economy conversion; set in SetupReward and read by the
    /// reward text and by the starting coin balance in PlayCoinsAnimation.
    /// </summary>
    private int _reward;
    private SoloMultiPlayerGame _mpGame;
    /// <summary>
    /// Static so OnSoloSeriesLevelComplete can set it before this screen is shown; true makes the
    /// strip show the finished level as pending and then play the level-complete animation. Reset
    /// in OnDisable.
    /// </summary>
    private static bool _soloSeriesLevelCompleted;
    private const float DELAY_1 = 0.1f;
    private const float DELAY_2 = 0.2f;
    private const float DELAY_3 = 0.3f;
    private const float DELAY_4 = 0.4f;
    private const float DELAY_5 = 0.5f;
    private const float FINAL_FADE_VALUE = 1.0f;
    private const float TEXT_APPEAR_DURATION = 0.03f;
    private const int BOTTOM_CONTAINER_Y_MOVE_FACTOR = 81;
    private const int PROFILE_IMAGE_Y_MOVE_FACTOR = 40;
    private const int BUTTON_CONTAINER_HEIGHT_OFFSET_FACTOR = 511;
    private const float SOLO_AREA_FINAL_SCALE = 2.2f;
    private const float PROFILE_PIC_ROTATATION_Z_FACTOR_1 = 5.0f;
    private const float PROFILE_PIC_ROTATATION_Z_FACTOR_2 = -10.0f;
    private const float PROFILE_PIC_ROTATATION_Z_FACTOR_3 = 3;
    private const float PROFILE_PIC_ROTATATION_Z_FACTOR_4 = -3f;
    private const float PROFILE_PIC_ROTATATION_Z_FACTOR_5 = 1.0f;
    private const float MYSTERY_BOX_ANIMATION_DURATION = 7.3f;
    private const float SHINE_OBJ_FINAL_POS_X = 800f;

    /// <summary>
    /// True from the moment a rewarded video is requested until either ad event triggers
    /// UnsubscribeToAdsEvents.
    /// </summary>
    public bool w2EButtonClicked = false;
    /// <summary>
    /// %COINS% is replaced with the converted W2E reward in CheckAndShowW2EButton; the size and
    /// sprite parts are TextMeshPro rich-text tags.
    /// </summary>
    private const string W2E_BUTTON_STR = "Watch for +%COINS% <size=32><sprite=2>";
    private const float PROFILE_PIC_MOVE_TIME = 0.2f;
    private const float PROFILE_PIC_SCALE_TIME = 0.2f;
    /// <summary>
    /// Zero. Besides serving as a sequence start time, it is passed as the target alpha in several
    /// fades, so those fade to fully transparent.
    /// </summary>
    private const float PROFILE_ANIM_START_TIME = 0f;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Expects the finished game as the first parameter; the cast to MultiPlayerGame and then `as
    /// SoloMultiPlayerGame` yields null for any other game subtype. With no parameters, _mpGame
    /// keeps whatever it held before.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
            _mpGame = (MultiPlayerGame)parameters[0] as SoloMultiPlayerGame;

        _gameCompletionStatus = _mpGame.DetermineGameCompletionType();
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Has to run before PostShow for the progress strip and intro animation to treat this game as
    /// a finished level; the flag lasts until the screen is disabled.
    /// </summary>
    public static void OnSoloSeriesLevelComplete()
    {
        _soloSeriesLevelCompleted = true;
    }

    public override void PostShow()
    {
        base.PostShow();
        // Counts result-screen views on the player record and persists it before the completion
        // state is touched.
        _mpGame.CurrentPlayer.PlayerResultScreenView++;
        _mpGame.SaveAndSyncGame();

        // Marks the game completed only when its state isn't already CompletedState.
        if (_mpGame.CurrentPlayer.GameStatus != StateMachineManager.GameStates.CompletedState)
            _mpGame.SetCurrentGameAsCompleted(true);

        // SetupReward must precede SetupCoinsRewardText, which prints _reward. SetupPopup runs
        // after the W2E check and resets the alphas and visibility that later stages fade back in.
        SetupReward();
        SetupCoinsCounter();
        SetupProfileImages();
        SetupScore();
        SetupResultText();
        SetupCoinsRewardText();
        SetupLevelText();
        CheckAndShowW2EButton();
        SetupButtonPosition();
        SetupPopup();
        // The two coroutines run side by side. The strip lays itself out after a frame wait while
        // the result animations start, and it stays invisible until PlayIntroAnimation fades the
        // bar in.
        StartCoroutine(SetupProgressBar());
        StartCoroutine(PlayGameOverScreenAnimation());
        Track.TrackCounter("dialog", _mpGame.GetGameIdTrackingForGameOver(), "", "game_over_solo", "view");
    }

    /// <summary>
    /// Hides what the animation chain reveals later and loads the closed gift box sprite plus the
    /// open lid and base sprites from their asset bundle references.
    /// </summary>
    private void SetupPopup()
    {
        _wellDoneTextCanvasGroup.alpha = 0;
        _profileSectionCanvasGroup.alpha = 0;
        _welldoneText.SetActive(false);
        _soloPlayButtonCanvasGroup.alpha = 0;
        _progressBarCanvasGroup.alpha = 0;
        _homeButton.SetActive(false);
        _homeButtonCanvasGroup.alpha = 0;
        _soloSeriesPlayButton.Init();
        _mysteryBoxImage.sprite = _giftBoxAssetBundleReference.GetAsset();
        _mysteryBoxTopCap.sprite = _openBoxTopAssetBundleReference.GetAsset();
        _mysteryBoxBottomBox.sprite = _openBoxBottomAssetBundleReference.GetAsset();
    }

    private void SetupButtonPosition()
    {
        // Half the active canvas height less 397 becomes the button container height; for example,
        // a 1920-unit-tall canvas gives 960 - 397 = 563.
        float topBottomContainerHeight = ScreenManager.Instance.GetCurrentActiveScreenCanvasRT().rect.height / 2;
        _buttonContainerRectTransform.sizeDelta = new Vector2(_buttonContainerRectTransform.sizeDelta.x,
            topBottomContainerHeight - 397f);
    }

    /// <summary>
    /// Lays out the checkpoints and the player's picture as they stood before this game's
    /// animation, then sets the bar's starting fill. lastCompletedGameLevel is the 1-based last
    /// finished level, or the series length once the series is done.
    /// </summary>
    private IEnumerator SetupProgressBar()
    {
        int totalGameLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        bool allLevelsComplete = SoloSeriesManager.instance.IsSoloSeriesComplete();
        int lastCompletedGameLevel = allLevelsComplete ? totalGameLevels : activeGameLevel - 1;

        // Checkpoints past the series length are disabled; for example, a 5-level series on 7
        // checkpoints disables indices 5 and 6.
        for (int i = totalGameLevels; i < _soloSeriesCheckPoints.Length; i++)
        {
            _soloSeriesCheckPoints[i].DisableCheckPoint();
        }

        // The layout below runs at the end of the frame, after the checkpoints above are disabled,
        // and only then reads checkpoint positions.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < totalGameLevels; i++)
        {
            int levelNoIndex = i + 1;
            // Checkpoint i shows level i + 1. Levels before the active one start out completed
            // before the overrides below, and all of them do once the series is done.
            bool currentIndicatorLevelCompleted = allLevelsComplete || levelNoIndex < activeGameLevel;

            // A level just finished by this game is kept incomplete so
            // PlaySoloLevelCompleteAnimtion can complete it on screen.
            if (levelNoIndex == lastCompletedGameLevel && (_soloSeriesLevelCompleted || allLevelsComplete))
                currentIndicatorLevelCompleted = false;

            // Without the flag, index lastCompletedGameLevel is the active level's checkpoint
            // (levelNoIndex equals activeGameLevel) and stays incomplete.
            if (i == lastCompletedGameLevel && _soloSeriesLevelCompleted == false)
                currentIndicatorLevelCompleted = false;

            // Example with 5 levels, active level 3, series not done. With the flag set, index 1
            // (level 2) is drawn active and holds the picture, and index 2 is left alone until the
            // animation. Without it, indices 0 and 1 are completed and index 2 is active.
            if (currentIndicatorLevelCompleted == true)
                _soloSeriesCheckPoints[i].SetCompletedState(false);
            else if (levelNoIndex == lastCompletedGameLevel && allLevelsComplete == false || i == lastCompletedGameLevel && _soloSeriesLevelCompleted == false)
            {
                _soloSeriesCheckPoints[i].SetActiveLevelState(false);
                _soloSeriesCheckPoints[i].SetupBlurEffect(_blurRectTransform, false);
                _playerProfileImage.gameObject.GetComponent<RectTransform>().position = _finalProfilePicPositions[i].position;
            }
            else if (levelNoIndex == lastCompletedGameLevel && allLevelsComplete)
            {
                // When the series is done, the flag draws the last checkpoint active with the
                // picture at the active level's position. Without the flag, the last checkpoint is
                // completed and the picture sits on the already opened mystery box.
                if (_soloSeriesLevelCompleted == true)
                {
                    _soloSeriesCheckPoints[i].SetActiveLevelState(false);
                    _soloSeriesCheckPoints[i].SetupBlurEffect(_blurRectTransform, false);
                    _playerProfileImage.gameObject.GetComponent<RectTransform>().position = _finalProfilePicPositions[activeGameLevel - 1].position;
                }
                else
                {
                    _soloSeriesCheckPoints[i].SetCompletedState(false);
                    _playerProfileImage.gameObject.GetComponent<RectTransform>().position = _mysteryBoxProfilePicRectTransform.position;
                    _mysteryBoxImage.color = TRANSPARENT_ALPHA;
                    _openMysteryBox.SetActive(true);
                }
            }
        }

        // Counts the segments filled before the animation: one fewer with the flag set, because
        // that level is completed on screen afterwards.
        int fillAmountDenominator = _soloSeriesLevelCompleted == true ? activeGameLevel - 2 : activeGameLevel - 1;

        if (allLevelsComplete == true && _soloSeriesLevelCompleted == true)
            fillAmountDenominator++;
        
        // 100 / totalGameLevels is integer division, so each level adds 20 for 5 levels or 33 for
        // 3 levels. Active level 3 gives 20 * 1 = 20 with the flag and 20 * 2 = 40 without it.
        float fillAmount = (100 / totalGameLevels) * fillAmountDenominator;

        //To fill the bar completley
        if (allLevelsComplete == true && _soloSeriesLevelCompleted == false)
            fillAmount = 100f;

        _progressBar.SetFillAmount(fillAmount);
    }

    /// <summary>
    /// Last regular stage, started from PlayResultTextEndAnimation. It sets up the strip picture
    /// from the profile under UserWrapper's SyncId, drops it into place and reveals the bar. It
    /// then either shows the play and home buttons or runs the level-complete animation.
    /// </summary>
    private void PlayIntroAnimation()
    {
        _playerProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId),false,false);
        RectTransform userProfileRT = _playerProfileImage.GetComponent<RectTransform>();
        float delay = DELAY_1;
        Sequence animationSequence = DOTween.Sequence();
        animationSequence.AppendInterval(DELAY_1);

        animationSequence.InsertCallback(delay, () =>
        {
            // The picture jumps up 40 units, then bounces back down with OutBack over 0.2 s.
            userProfileRT.anchoredPosition = new Vector2(userProfileRT.anchoredPosition.x, userProfileRT.anchoredPosition.y + PROFILE_IMAGE_Y_MOVE_FACTOR);
            userProfileRT.DOAnchorPosY(userProfileRT.anchoredPosition.y - PROFILE_IMAGE_Y_MOVE_FACTOR, DELAY_2).SetEase(Ease.OutBack);
            _progressBarCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_2);
        });

        delay += DELAY_2;

        // At 0.3 s the branch depends on the static flag set by OnSoloSeriesLevelComplete.
        animationSequence.InsertCallback(delay, () =>
        {
            if (_soloSeriesLevelCompleted == false)
            {
                _soloPlayButtonCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_2);
                _homeButton.SetActive(true);
                _homeButtonCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_2);
            }
            else
                PlaySoloLevelCompleteAnimtion();
        });
    }

    /// <summary>
    /// Timeline from its start: at 0.2 s the finished checkpoint completes, at 0.5 s its blur
    /// shrinks, and at 0.8 s the picture slides while the bar fills over 0.5 s. At 1.3 s the next
    /// checkpoint activates, from 1.3 to 2.1 s the picture wobbles, and then the buttons or the
    /// mystery box follow.
    /// </summary>
    private void PlaySoloLevelCompleteAnimtion()
    {
        RectTransform userProfileRT = _playerProfileImage.GetComponent<RectTransform>();
        float delay = DELAY_2;
        Sequence animationSequence = DOTween.Sequence();
        int totalGameLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        // The finished level's checkpoint index is activeGameLevel - 1 when the series is done and
        // activeGameLevel - 2 otherwise, where the code treats the active level as already
        // advanced. For example, active level 3 mid-series completes index 1 and moves the picture
        // to index 2.
        int levelDenominator = SoloSeriesManager.instance.IsSoloSeriesComplete() == true ? 1 : 2;
        // Integer division again: 5 levels at active level 3 fill to 20 * 2 = 40, up from
        // SetupProgressBar's 20. A finished series fills to 100.
        float fillAmount = (100 / totalGameLevels) * (activeGameLevel - 1);

        //To fill the bar completley
        if (SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            fillAmount = 100f;

        animationSequence.InsertCallback(delay, () =>
        {
            _soloSeriesCheckPoints[activeGameLevel - levelDenominator].SetCompletedState(true);
        });

        delay = delay + DELAY_3;
        animationSequence.InsertCallback(delay, () =>
        {
            _soloSeriesCheckPoints[activeGameLevel - levelDenominator].PlayBlurScaleDownEffect(_blurRectTransform);
        });

        delay = delay + DELAY_3;
        animationSequence.InsertCallback(delay, () =>
        {
            // Z rotations of 5, -10, 3, -3, 1 and then 0 degrees give a decaying wobble while the
            // picture slides.
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, PROFILE_PIC_ROTATATION_Z_FACTOR_1), DELAY_1);
            if(SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            {
                // Only x is tweened, so the picture keeps the y that SetupProgressBar gave it.
                userProfileRT.DOMoveX(_mysteryBoxProfilePicRectTransform.position.x, DELAY_5);
            }
            else
            {
                userProfileRT.DOMoveX(_finalProfilePicPositions[activeGameLevel - levelDenominator + 1].position.x, DELAY_5);
            }
            // The fill runs as a coroutine on this MonoBehaviour, so it stops if this GameObject
            // is deactivated.
            StartCoroutine(_progressBar.PlayFillAnimation(fillAmount,DELAY_5));
        });

        delay = delay + DELAY_5;
        animationSequence.InsertCallback(delay, () =>
        {
            if (SoloSeriesManager.instance.IsSoloSeriesComplete() == false)
            {
                // Mid-series, the next checkpoint becomes the active one and takes the blur
                // highlight.
                _soloSeriesCheckPoints[activeGameLevel - levelDenominator + 1].SetActiveLevelState(true);
                _soloSeriesCheckPoints[activeGameLevel - levelDenominator + 1].SetupBlurEffect(_blurRectTransform, true);
            }       
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, PROFILE_PIC_ROTATATION_Z_FACTOR_2),DELAY_2);
        });

        delay = delay + DELAY_2;
        animationSequence.InsertCallback(delay, () =>
        {
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, PROFILE_PIC_ROTATATION_Z_FACTOR_3), DELAY_2);
        });

        delay = delay + DELAY_2;
        animationSequence.InsertCallback(delay, () =>
        {
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, PROFILE_PIC_ROTATATION_Z_FACTOR_4), DELAY_2);
        });

        delay = delay + DELAY_2;
        animationSequence.InsertCallback(delay, () =>
        {
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, PROFILE_PIC_ROTATATION_Z_FACTOR_5), DELAY_1);
        });

        delay = delay + DELAY_1;
        animationSequence.InsertCallback(delay, () =>
        {
            userProfileRT.DOLocalRotate(new Vector3(0f, 0f, 0f), DELAY_1);
        });

        delay = delay + DELAY_1;
        animationSequence.InsertCallback(delay, () =>
        {
            if (SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            {
                // At 2.1 s a finished series opens the mystery box popup, passing the box's rect
                // transform. Mid-series, the play button fades in instead, and the home button
                // follows at 2.4 s.
                PSScreenManager.ShowPopup<SoloSeriesMysteryBoxPopup>(_mysteryBoxRectTransform);
            }
            else
            {
                _soloPlayButtonCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3);
            }
        });

        animationSequence.InsertCallback(delay + DELAY_3, () =>
        {
            if(SoloSeriesManager.instance.IsSoloSeriesComplete() == false)
            {
                _homeButton.SetActive(true);
                _homeButtonCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_2);
            }
                
        });

        // delay++ adds one second, so at 3.1 s a finished series swaps the closed box for the
        // opened one.
        delay++;
        animationSequence.InsertCallback(delay, ()=>
        {
            if(SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            {
                _mysteryBoxImage.color = TRANSPARENT_ALPHA;
                _openMysteryBox.SetActive(true);
            }
        });

        // At 9.4 s (3.1 + 6.3) a finished series reveals the play and W2E buttons. This is the W2E
        // reveal on that path, because PlayResultTextEndAnimation skips it when the series is
        // done. The home button isn't shown on this path.
        delay = delay + 6.3f;
        animationSequence.InsertCallback(delay, () =>
        {
            if(SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            {
                _soloPlayButtonCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3);
                _w2eButtonCanvsGroup.DOFade(FINAL_FADE_VALUE, DELAY_3);
            }
        });
    }

    /// <summary>
    /// Shows the watch-to-earn button only when a rewarded ad is ready and the player has either
    /// played more games than the configured threshold or holds fewer coins than
    /// MultiPlayerGame.MaximumCoinsForSwap. The label carries the payer or non-payer amount after
    /// economy conversion, the same amount RewardedVideoWatched grants.
    /// </summary>
    private void CheckAndShowW2EButton()
    {
        bool canShowRewardedAd = GamesAdsManager.instance.CanShowRewardedVideoAd();
        int w2eReward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        w2eReward = Economy.Instance.GetValueForNewEconomy(w2eReward);
        _w2eButtonText.text = W2E_BUTTON_STR.Replace("%COINS%", w2eReward.ToString());

        bool shouldShowW2E = (Game.GameInstance.TotalGamesPlayed > RuntimeWrapper.GamesToPlayBeforeW2EShown ||
            Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap);
        _w2eButton.SetActive(canShowRewardedAd && shouldShowW2E);
        // The button can be active but transparent; a later fade reveals it.
        _w2eButtonCanvsGroup.alpha = 0;
    }

    private void SetupLevelText()
    {
        int totalGameLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        GameCompletionType gameCompletionType = _mpGame.DetermineGameCompletionType();

        // A mid-series win shows the level before the active one, so active level 3 reads LEVEL 2
        // COMPLETED. Any type other than WON, including a draw, reads FAILED.
        if (gameCompletionType == GameCompletionType.WON && SoloSeriesManager.instance.IsSoloSeriesComplete() == false)
            activeGameLevel--;

        StringBuilder _stringBuilder = new StringBuilder();
        _stringBuilder.Append("LEVEL ");
        _stringBuilder.Append(activeGameLevel);
        if (gameCompletionType == GameCompletionType.WON)
        {
            _stringBuilder.Append(" COMPLETED");
        }
        else
        {
            _stringBuilder.Append(" FAILED");
        }

        _levelText.text = _stringBuilder.ToString();
    }

    /// <summary>
    /// Only WON, LOST and DRAW map to configured rewards. Any other completion type, such as
    /// WON_BY_RESIGN, leaves 0 before conversion.
    /// </summary>
    private void SetupReward()
    {
        _reward = 0;
        if (_gameCompletionStatus == GameCompletionType.WON)
        {
            _reward = RuntimeWrapper.GameCompleteReward.won;
        }
        else if (_gameCompletionStatus == GameCompletionType.LOST)
        {
            _reward = RuntimeWrapper.GameCompleteReward.loss;
        }
        else if (_gameCompletionStatus == GameCompletionType.DRAW)
        {
            _reward = RuntimeWrapper.GameCompleteReward.draw;
        }

        _reward = Economy.Instance.GetValueForNewEconomy(_reward);
    }

    private void SetupCoinsCounter()
    {
        // PlayCoinsAnimation later re-initialises the counter with the balance before this game's
        // reward.
        _coinsCounter.Init(-1, false);
    }

    private void SetupProfileImages()
    {
        // The result-card pictures use the game instance's RefId and the opponent's ref id, while
        // the strip picture in PlayIntroAnimation uses the SyncId profile.
        ProfileData userProfile = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId);
        ProfileData oppProfile = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId());

        _userProfileImage.Setup(userProfile);
        _oppProfileImage.Setup(oppProfile);
    }

    private void SetupScore()
    {
        _userScore.text = _mpGame.CalculateOverallScore(_mpGame.CurrentPlayer).ToString();
        _oppScore.text = _mpGame.CalculateOverallScore(_mpGame.OpponentPlayer).ToString();
    }

    private void SetupResultText()
    {
        _gameOverResultText.InitUI(_mpGame.CurrentPlayer.GameCompletionStatus);
    }

    /// <summary>
    /// Builds text such as +50 followed by a size-60 coin sprite; PlayCoinsFlyAnimation calls it
    /// with false to drop the sprite while the coins fly.
    /// </summary>
    private void SetupCoinsRewardText(bool withCoin = true)
    {
        StringBuilder _stringBuilder = new StringBuilder();
        _stringBuilder.Append("+");
        _stringBuilder.Append(_reward);
        if(withCoin)
        {
            _stringBuilder.Append(" <size=60><sprite index=2></size>");
        }
        _coinRewardText.text = _stringBuilder.ToString();
    }

    /// <summary>
    /// Starts the chain with the background at 0 s and the profile section at 0.2 s. The coroutine
    /// waits only for this outer sequence; later stages start from completion callbacks.
    /// </summary>
    private IEnumerator PlayGameOverScreenAnimation()
    {
        Sequence s = DOTween.Sequence();
        s.Insert(0, PlayBgAnimation());
        s.InsertCallback(0.2f, PlayProfileSectionAnimation);
        yield return s.WaitForCompletion();
    }

    /// <summary>
    /// Pushes the left mask one screen width left and half a width up, and the right mask the
    /// opposite way. At 0.5 s both anchored positions tween to zero over 0.2 s so the masks close
    /// in.
    /// </summary>
    private Sequence PlayBgAnimation()
    {
        Sequence s = DOTween.Sequence();
        var delay = 0.5f;

        //Play Bg Animation
        _maskImageLeft.transform.position = new Vector3(_maskImageLeft.transform.position.x - UUnits.width, _maskImageLeft.transform.position.y + UUnits.width / 2);
        _maskImageRight.transform.position = new Vector3(_maskImageRight.transform.position.x + UUnits.width, _maskImageRight.transform.position.y - UUnits.width / 2);

        s.InsertCallback(delay, () =>
        {
            _maskImageLeft.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f);
            _maskImageRight.DOAnchorPos(Constants.VECTOR3_ZERO, 0.2f);
        });

        return s;
    }

    /// <summary>
    /// Both result-card pictures start where the board HUD shows them. From 0 to 0.2 s they grow to
    /// 1.5x, from 0.2 to 0.4 s they fly to their end transforms, and from 0.4 to 0.5 s they shrink
    /// back. At 0.5 s names, scores and the level text fade in over 0.3 s.
    /// </summary>
    private void PlayProfileSectionAnimation()
    {
        Sequence s = DOTween.Sequence();
        RectTransform userProfileRT = _userProfileImage.GetComponent<RectTransform>();
        RectTransform oppProfileRT = _oppProfileImage.GetComponent<RectTransform>();

        // Requires GameboardTopHUD.Instance to exist when this runs.
        userProfileRT.position = GameboardTopHUD.Instance.UserProfileImageRT.position;
        oppProfileRT.position = GameboardTopHUD.Instance.OppProfileImageRT.position;

        Vector3 initialScale = userProfileRT.transform.localScale;

        s.InsertCallback(PROFILE_ANIM_START_TIME, () =>
        {
            _userProfileImage.gameObject.SetActive(true);
            _oppProfileImage.gameObject.SetActive(true);
        });
        s.Insert(PROFILE_ANIM_START_TIME, userProfileRT.DOScale(initialScale * 1.5f, PROFILE_PIC_MOVE_TIME));
        
        Vector3 oppProfileInitScale = oppProfileRT.transform.localScale;

        s.Insert(PROFILE_ANIM_START_TIME, oppProfileRT.DOScale(oppProfileRT.localScale * 1.5f, PROFILE_PIC_MOVE_TIME));

        float delay = PROFILE_PIC_MOVE_TIME;
        s.Insert(delay, userProfileRT.DOMove(_userProfileEndTransform.position, PROFILE_PIC_MOVE_TIME));
        s.Insert(delay, oppProfileRT.DOMove(_oppProfileEndTransform.position, PROFILE_PIC_MOVE_TIME));

        delay = delay + PROFILE_PIC_MOVE_TIME;
        s.Insert(delay, userProfileRT.DOScale(initialScale, DELAY_1));
        
        s.Insert(delay, oppProfileRT.DOScale(oppProfileInitScale, DELAY_1));

        delay = delay + DELAY_1;
        s.Insert(delay, _userNameCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3));
        s.Insert(delay, _userScoreCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3));
        s.Insert(delay, _oppNameCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3));
        s.Insert(delay, _oppScoreCanvasGroup.DOFade(FINAL_FADE_VALUE, DELAY_3));

        s.InsertCallback(delay, () => {
            _levelTextCanvasGroup.DOFade(1, PROFILE_PIC_MOVE_TIME);
        });

        // When this roughly 0.8 s sequence completes, the result text stage starts.
        s.OnComplete(() =>
        {
            PlayResultTextStartAnimation();
        });
    }

    /// <summary>
    /// Punches the result text from 1.5x down to 0.8x over 0.2 s, then back to 1x from 0.3 s, with
    /// the result sound and, on a win, confetti at the start. A win also sweeps the shine to local
    /// x = 800 over 1 s from 0.45 s and starts the winner tag then; other results start the tag at
    /// 0.75 s.
    /// </summary>
    private void PlayResultTextStartAnimation()
    {
        Sequence s = DOTween.Sequence();
        Vector3 initialScale = _gameOverResultText.transform.localScale;
        _gameOverResultText.transform.localScale = initialScale * 1.5f;
        _gameOverResultText.gameObject.SetActive(true);
        s.Insert(PROFILE_ANIM_START_TIME, _gameOverResultText.transform.DOScale(initialScale * 0.8f, PROFILE_PIC_MOVE_TIME));
        s.InsertCallback(PROFILE_ANIM_START_TIME, CheckAndPlayGameResultSound);

        if (CanPlayConfettiAnimtion())
        {            
            s.InsertCallback(PROFILE_ANIM_START_TIME, () =>
            {
                PlayConfettiAnimation();
            });
        }

        s.Insert(DELAY_3, _gameOverResultText.transform.DOScale(initialScale, 0.15f));

        if (_mpGame.DetermineGameCompletionType() == GameCompletionType.WON)
        {
            s.InsertCallback(0.45f, () => _shine.SetActive(true));
            s.Insert(0.45f, _shine.transform.DOLocalMoveX(SHINE_OBJ_FINAL_POS_X, 1f));
            s.InsertCallback(0.45f, PlayWinnerTagAnimation);
        }
        else
        {

            s.InsertCallback(0.75f, () =>
            {
                PlayWinnerTagAnimation();
            });
        }
    }

    private void CheckAndPlayGameResultSound()
    {
        if (_gameCompletionStatus == GameCompletionType.WON)
        {
            SoundController.instance.PlayWinSound();
        }
        else
        {
            SoundController.instance.PlayLossSound();
        }
    }

    private bool CanPlayConfettiAnimtion()
    {
        return _gameCompletionStatus == GameCompletionType.WON;
    }

    private void PlayConfettiAnimation()
    {
        _confettiLeft.gameObject.SetActive(true);
        _confettiRight.gameObject.SetActive(true);
    }

    /// <summary>
    /// For WON, LOST or DRAW the tag plays and the coin stage follows at 0.2 s. Any other
    /// completion type skips the coins and goes straight to PlayResultTextEndAnimation.
    /// </summary>
    private void PlayWinnerTagAnimation()
    {
        Sequence s = DOTween.Sequence();

        if (_gameCompletionStatus == GameCompletionType.WON || _gameCompletionStatus == GameCompletionType.LOST || _gameCompletionStatus == GameCompletionType.DRAW)
        {
            // Inside this branch only WON makes this true, so a win shows the user's tag and a
            // loss shows the opponent's.
            bool shouldShowWinner = _gameCompletionStatus == GameCompletionType.WON || _gameCompletionStatus == GameCompletionType.WON_BY_RESIGN || _gameCompletionStatus == GameCompletionType.WON_BY_TIMEOUT;

            // A draw shows no tag but still plays the coins.
            if (CanShowWinnerTag() == true)
            {
                GameObject tag = shouldShowWinner ? _userWinnerTag : _oppWinnerTag;
                Vector3 initialScale = tag.transform.localScale;
                // Tag scale goes to 1.2x, then to 0.96x (1.2 * 0.8) over 0.25 s, then back to its
                // original scale over 0.15 s.
                tag.transform.localScale = tag.transform.localScale * 1.2f;
                tag.gameObject.SetActive(true);
                Vector3 tempScale = tag.transform.localScale;
                s.Insert(PROFILE_ANIM_START_TIME, tag.transform.DOScale(tempScale * 0.8f, PROFILE_PIC_MOVE_TIME + 0.05f));
                s.Insert(PROFILE_PIC_MOVE_TIME + 0.05f, tag.transform.DOScale(initialScale, 0.15f));
            }
            s.Insert(0.2f, PlayCoinsAnimation());
        }
        else
        {
            s.InsertCallback(PROFILE_ANIM_START_TIME, () =>
            {
                PlayResultTextEndAnimation();
            });
        }
    }

    private bool CanShowWinnerTag()
    {
        bool canShow = _gameCompletionStatus == GameCompletionType.WON || _gameCompletionStatus == GameCompletionType.LOST;
        return canShow;
    }

    private Sequence PlayCoinsAnimation()
    {
        Sequence s = DOTween.Sequence();

        // The economy already holds this game's reward, so the counter starts below the real total
        // and the burst brings it up.
        s.InsertCallback(DELAY_1, () =>
        {
            //hide the reward we get after the game in the counter
            int startingCoinBalance = Economy.instance.TotalCoins - _reward;

            // A finished series also holds back the series reward; for example, a total of 1000, a
            // game reward of 50 and a series reward of 200 start the counter at 750.
            if (SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
                startingCoinBalance = startingCoinBalance - SoloSeriesManager.instance.GetRewardValue();

            _coinsCounter.Init(startingCoinBalance, true);
            _coinsCounter.gameObject.SetActive(true);
        });

        s.InsertCallback(0.15f, () =>
        {
            _coinRewardContianerCanvasGroup.gameObject.SetActive(true);
        });

        s.Insert(0.15f, _coinRewardContianerCanvasGroup.DOFade(1, 0.15f));

        // The coins fly at 0.35 s; the burst's completion callback carries the chain onward.
        s.InsertCallback(0.35f, PlayCoinsFlyAnimation);

        return s;
    }

    /// <summary>
    /// Recomputes the same converted reward as SetupReward and bursts that many coins from
    /// _coinsAnimStartPos into the counter, calling PostCoinsCounterAnimComplete when they land.
    /// Meanwhile the container image fades out from 0.1 s, the text rises to the end transform's y
    /// over 0.3 s and fades from 0.4 s over 0.2 s, and the grant sound plays at 0.5 s.
    /// </summary>
    private void PlayCoinsFlyAnimation()
    {
        int reward = 0;

        if (_gameCompletionStatus == GameCompletionType.WON)
        {
            reward = RuntimeWrapper.GameCompleteReward.won;
        }
        else if (_gameCompletionStatus == GameCompletionType.LOST)
        {
            reward = RuntimeWrapper.GameCompleteReward.loss;
        }
        else if (_gameCompletionStatus == GameCompletionType.DRAW)
        {
            reward = RuntimeWrapper.GameCompleteReward.draw;
        }

        reward = Economy.Instance.GetValueForNewEconomy(reward);

        CoinsCounter.RaiseCoinBurstAnimation(reward, _coinsAnimStartPos.position, _coinsCounter, PostCoinsCounterAnimComplete);

        Sequence s = DOTween.Sequence();

        s.InsertCallback(PROFILE_ANIM_START_TIME, () =>
        {
            SetupCoinsRewardText(false);
        });

        s.InsertCallback(0.5f, () =>
        {
            SoundController.instance.PlayDLRCoinGrantSound();
        });

        s.Insert(DELAY_1, _coinRewardContianerCanvasGroup.GetComponent<WELRERENImage>().DOFade(PROFILE_ANIM_START_TIME, DELAY_1));
        s.Insert(DELAY_1, _coinRewardText.transform.DOMoveY(_coinsRewardTextEndTransformPos.position.y, DELAY_3));
        s.Insert(DELAY_4, _coinRewardText.DOFade(PROFILE_ANIM_START_TIME, DELAY_2));
    }

    /// <summary>
    /// Refreshes the counter to the real balance, less the series reward when the series is done
    /// (the same amount held back in PlayCoinsAnimation). It then fades the level text and moves
    /// the chain on.
    /// </summary>
    private void PostCoinsCounterAnimComplete()
    {
        int coins = Economy.Instance.TotalCoins;
        if (SoloSeriesManager.instance.IsSoloSeriesComplete() == true)
            coins = coins - SoloSeriesManager.instance.GetRewardValue();

        _levelTextCanvasGroup.DOFade(PROFILE_ANIM_START_TIME, DELAY_2);
        CoinsCounter.RaiseOnRefreshEconomy(true, coins);
        PlayResultTextEndAnimation();
    }

    /// <summary>
    /// At 0 s the level text fades out, and the result text shrinks to 0.2 scale over 0.3 s
    /// (DELAY_2 is the target value here). The profile section slides from its start to its end
    /// transform while fading in over 0.35 s. The result text is hidden at 0.2 s.
    /// </summary>
    private void PlayResultTextEndAnimation()
    {
        Sequence s = DOTween.Sequence();

        s.InsertCallback(PROFILE_ANIM_START_TIME, () => {
            _levelTextCanvasGroup.DOFade(PROFILE_ANIM_START_TIME, DELAY_2);
            _gameOverResultText.transform.DOScale(DELAY_2, DELAY_3);
            _profileSectionTransform.transform.position = _profileSectionStartTranformPos.position;
            _profileSectionTransform.transform.DOMove(_profileSectionEndTransformPos.position, 0.35f);
            _profileSectionCanvasGroup.DOFade(FINAL_FADE_VALUE, 0.35f);
        });

        s.InsertCallback(DELAY_2, () =>
        {
            _gameOverResultText.gameObject.SetActive(false);
        });

        s.InsertCallback(1.4f, () =>
        {
            Track.TrackCounter("dialog", _mpGame.GetGameIdTrackingForGameOver(), "", "game_over_solo", "continue");
        });

        // At 0.6 s the W2E button fades in mid-series and the strip stage starts; the continue
        // event is tracked later, at 1.4 s.
        s.InsertCallback(0.6f, () =>
        {
            if (SoloSeriesManager.instance.IsSoloSeriesComplete() == false)
                _w2eButtonCanvsGroup.DOFade(FINAL_FADE_VALUE, DELAY_3);
            
            PlayIntroAnimation();
        });
    }

    /// <summary>
    /// Offline players get a notification and nothing is tracked. With an ad ready, handlers are
    /// subscribed to the static ad events before the ad is shown, and the button is disabled;
    /// otherwise a toaster says the video isn't available.
    /// </summary>
    public void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        if(UIController.instance.CheckForInternet() == false)
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

        Track.TrackCounter("dialog", "", "", "w2e", "click", "game_over_solo");
        Track.TrackCounter("dialog", _mpGame.GetGameIdTrackingForGameOver(), "", "game_over_solo", "w2e", _mpGame.GetOpponentRefIdForTracking());

        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            w2EButtonClicked = true;
            // Handlers are added on each successful click and removed by UnsubscribeToAdsEvents;
            // whichever of the watched or closed events fires first removes both.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            _w2eButton.GetComponent<Button>().interactable = false;
            Track.TrackCounter("dialog", "", "", "w2e", "success", "game_over_solo");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "game_over_solo");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "game_over_solo");
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f);
        }
    }

    /// <summary>
    /// Grants the amount shown on the button, tagged as an earn from w2e on game_over_solo, and
    /// bursts coins from the button. The button stays non-interactable and is hidden when the burst
    /// completes.
    /// </summary>
    private void RewardedVideoWatched()
    {
        int totalCoinReward = Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer;
        totalCoinReward = Economy.Instance.GetValueForNewEconomy(totalCoinReward);
        Economy.instance.AddCoins(totalCoinReward, "earn", "w2e", "game_over_solo");
        // Shows the counter first if it is inactive, since the burst flies into it.
        if (!_coinsCounter.gameObject.activeSelf)
        {
            _coinsCounter.gameObject.SetActive(true);
        }

        CoinsCounter.RaiseCoinBurstAnimation(totalCoinReward, _w2eButton.transform.position, _coinsCounter, PostW2ECoinRewardAnimComplete, true, 1f, true);
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "game_over_solo");
        UnsubscribeToAdsEvents();
    }

    private void PostW2ECoinRewardAnimComplete()
    {
        _w2eButton.SetActive(false);
    }

    /// <summary>
    /// Re-enables the button for another try. This runs only when the close event arrives before
    /// the watched event, because RewardedVideoWatched unsubscribes this handler.
    /// </summary>
    private void RewardedVideoClosed()
    {
        _w2eButton.GetComponent<Button>().interactable = true;
        UnsubscribeToAdsEvents();
    }

    private void UnsubscribeToAdsEvents()
    {
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
        w2EButtonClicked = false;
    }

    /// <summary>
    /// Tracks the back action with the game id, then opens the home screen.
    /// </summary>
    public void HomeButtonClicked()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdTrackingForGameOver(), "", "game_over_solo", "back");

        UIController.instance.ShowHomeScreen();
    }

    /// <summary>
    /// The empty body replaces the base handling, so the hardware back button does nothing on this
    /// screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    /// <summary>
    /// Clearing the static flag here means OnSoloSeriesLevelComplete has to be called again before
    /// each showing.
    /// </summary>
    private void OnDisable()
    {
        _soloSeriesLevelCompleted = false;
        instance = null;
    }
}
