/*
 * Drives the solo series screen. Once the show animation ends, it sets the bot portrait, name,
 * timer, container colours, progress bar, play button and labels from SoloSeriesManager state. It
 * then plays one of two coroutine animations that move the player's profile frame. Three values
 * decide the look: whether the manager reports the series complete, the static
 * _soloSeriesLevelCompleted flag set through OnSoloSeriesLevelComplete, and
 * _comingFromCompletedSoloSeriesPanel passed to Initialize. SetupProgressBar has to run before
 * either animation, because both index the indicator list it fills. OnDisable stops the animations
 * and clears the static flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WellaLor;
using Coffee.UIExtensions;
using PlayModeManager;
using UnityEngine.UI;
using TMPro;
using WELREREN;
using UnityEngine.Assertions.Must;

public class SoloSeriesScreen : TweenedScreen
{
    /// <summary>
    /// Prefix for the background sprite asset name; the bot-of-the-day number is appended, starting
    /// at 1.
    /// </summary>
    private const string SOLO_BOT_BG_PREFIX = "soloBg_";
    /// <summary>
    /// Prefix for the happy bot sprite that the level complete animation swaps in, numbered the
    /// same way as the background.
    /// </summary>
    private const string SOLO_BOT_HAPPY_PREFIX= "soloHappy_";
    private const string SOLO_SERIES_PROGRESS_BAR_LEVEL_INDICATOR_PREFAB = "SoloSeriesProgressBarLevelIndicator";
    private const string SOLO_SERIES_BUNDLE = "soloseriesbundle";

    /// <summary>
    /// Full scale of the progress bar fill. Fill values below are percentages of this, so a value
    /// of 100 means a full bar.
    /// </summary>
    private const float MAX_PROGRESS_BAR_FILL_AMOUNT = 100f;
    /// <summary>
    /// Shifts every level indicator left by this amount from its evenly spaced slot along the bar.
    /// </summary>
    private const float PROGRESS_BAR_INDICATOR_OFFSET_XPOS = -15f;
    /// <summary>
    /// Added on top of each computed partial fill, so the filled part reaches slightly past the
    /// slot of the last finished level.
    /// </summary>
    private const float PROGRESS_BAR_OFFSET = 6f;
    private const string COME_BACK_TEXT = "COME BACK TOMORROW !!";
    private const string COMPLETED_TEXT = "COMPLETED";
    /// <summary>
    /// Factor by which the profile frame is stretched on one axis during its moves and then
    /// returned to normal scale.
    /// </summary>
    private const float PROFILE_FRAME_SKEW_SCALE = 1.2f;
    public const float ALPHA_FULL = 1f;
    public const float ALPHA_ZERO = 0f;

    private const float PROFILE_FRAME_INTRO_FADE_IN_TIME = 0.1f;
    private const float PROFILE_FRAME_INTRO_Y_POS_MOVE_TIME = 0.3f;
    private const float PROFILE_FRAME_INTRO_UNSKEW_TIME = 0.1f;

    private const float PROGRESS_BAR_FILL_ANIM_TIME = 0.1f;
    private const float WAIT_BEFORE_PROGRESS_FILL_ANIM_TIME = 0.2f;
    private const float CUSTOM_WAIT_TIME = 0.05f;

    private const float USER_PROFILE_LEVEL_COMPLETE_MOVE_TIME = 0.2f;
    private const float USER_PROFILE_LEVEL_COMPLETE_MOVE_X_TIME = 0.4f;
    private const float USER_PROFILE_LEVEL_COMPLETE_SKEW_SCALE_TIME = 0.3f;
    private const float USER_PROFILE_LEVEL_COMPLETE_UNSKEW_SCALE_TIME = 0.2f;

    private const float REWARD_SCREEN_SHOW_WAIT_TIME = 1f;

    private readonly Vector3 PROGRESS_BAR_INDICATOR_SCALE = new Vector3(1.5f, 1.5f, 1f);
    private readonly Color32 CONTAINER_COLOR_NORMAL = new Color32(92, 97, 212, 255); //5C61D4
    private readonly Color32 CONTAINER_COLOR_GREYSCALED = new Color32(176, 178, 214, 255); //B0B2D6
    /// <summary>
    /// Anchored position above the target indicator where the profile frame starts its drop in the
    /// intro, and the height it rises to when leaving a level.
    /// </summary>
    private readonly Vector3 USER_PROFILE_IMAGE_START_POS = new Vector3(0f, 250f, 0f);
    /// <summary>
    /// Anchored position the frame is placed at on the previous level's indicator before the level
    /// complete animation moves it.
    /// </summary>
    private readonly Vector3 USER_PROFILE_IMAGE_FINAL_POS = new Vector3(0f, 181f, 0f);
    /// <summary>
    /// Scale of the profile frame when it sits on the mystery box instead of a level indicator.
    /// </summary>
    private readonly Vector3 USER_PROFILE_NORMAL_SCALE_MBOX = new Vector3(0.52f, 0.52f, 1f);

    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private WELRERENText _timerText;
    [SerializeField] private WELRERENText _soloBotNameText;
    [SerializeField] private WELRERENText _soloBotText;
    [SerializeField] private ProgressBar _baseProgressBar;
    [SerializeField] private WELRERENImage _soloBotImage;
    [SerializeField] private WELRERENImage _soloBotBgImage;
    [SerializeField] private UIEffect _soloBotGreyscaleEffect;
    [SerializeField] private AssetLoad _soloBotAssetLoad;
    [SerializeField] private AssetLoad _soloBotBgAssetLoad;
    [SerializeField] private RectTransform _baseProgressBarRT;
    [SerializeField] private GameObject _mysteryBox;
    [SerializeField] private SoloSeriesPlayButton _soloSeriesPlayButton;
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private CanvasGroup _userProfileImageCanvasGroup;
    [SerializeField] private WELRERENText _nextSoloSeriesStartTimeText;
    [SerializeField] private GameObject _mysteryBoxProfilePicTransformObj;
    [SerializeField] private GameObject _progressBar;
    [SerializeField] private GameObject _lockIcon;
    [SerializeField] private UIGradientColor _soloSeriesContainerColorNormal;
    [SerializeField] private UIGradientColor _soloSeriesContainerColorGreyscaled;
    [SerializeField] private WELRERENGradient _soloSeriesContainerWELRERENGradient;
    [SerializeField] private Image _soloSeriesInnerContainer;
    [SerializeField] private GameObject _readyForTomorrowTextLabel;
    [SerializeField] private GameObject _completedTag;

    [Space]
    [Header("PREFAB REFERENCES")]
    private GameObject _progressBarIndicatorPrefab;

    /// <summary>
    /// Loads the indicator prefab from the solo series bundle on first access and caches it in the
    /// field, so later reads and every Instantiate in SetupProgressBar reuse the same asset.
    /// </summary>
    public GameObject ProgressBarIndicatorPrefabGetter
    {
        get
        {
            if (_progressBarIndicatorPrefab == null)
            {
                _progressBarIndicatorPrefab = (GameObject)WordOnAssetLoader.LoadAsset(
                                                                                      _progressBarIndicatorPrefab,
                                                                                      PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                                                                                      SOLO_SERIES_PROGRESS_BAR_LEVEL_INDICATOR_PREFAB,
                                                                                      SOLO_SERIES_BUNDLE,
                                                                                      false);
            }
            return _progressBarIndicatorPrefab;
        }
    }

    /// <summary>
    /// The two DOTween sequences and two coroutines are stored so OnDisable can stop an animation
    /// that is still running.
    /// </summary>
    private Sequence _soloSeriesIntroAnimSequence;
    private Sequence _levelCompleteAnimSequence;
    private Coroutine _soloSeriesIntroAnimCoroutine;
    private Coroutine _levelCompleteAnimCoroutine;
    /// <summary>
    /// Static, so the result flow can set it through OnSoloSeriesLevelComplete without a screen
    /// instance. OnDisable resets it, which makes the flag affect only the next showing.
    /// </summary>
    private static bool _soloSeriesLevelCompleted;

    /// <summary>
    /// Filled by SetupProgressBar in level order, so index 0 is level 1. Both animations index into
    /// it with the active level.
    /// </summary>
    private List<SoloSeriesProgressBarIndicator> _soloSeriesProgressBarIndicatorsList = new List<SoloSeriesProgressBarIndicator>();

    private bool _comingFromCompletedSoloSeriesPanel;

    /// <summary>
    /// Reads an optional bool from the first parameter. When there is none, or it is not a bool,
    /// the field keeps its previous value.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0 && parameters[0] is bool)
        {
            _comingFromCompletedSoloSeriesPanel = (bool)parameters[0];
        }
        
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Called right after the Show animation has ended
    /// </summary>
    public override void PostShow()
    {
        // Base handling runs first, then the UI is built. Because of this, all setup and
        // animations start only after the screen's own show animation has finished.
        base.PostShow();
        InitUI();
        Track.TrackCounter("dialog", "", "", "solo_level_screen", "view", SoloSeriesManager.instance.GetActiveGameLevelForTracking().ToString(),
            "", "", "");
    }

    /// <summary>
    /// Initialisers all the UI elements inside this screen and starts the appropriate animation associated.
    /// </summary>
    private void InitUI()
    {
        // Called here with show false, so the label appears only when opened from the completed
        // panel. The level complete animation calls it again with true later.
        CheckAndShowReadyForTomorrowText(); //on default, args = false 
       
        SetupBotName();
        SetupTimerText();
        SetupSoloSeriesContainer();
        SetupSoloBotImage();
        SetupProgressBar();
        SetupPlayButton();
        SetupUserProfileImage();
        SetupSoloBotText();
        CheckAndShowCompletedTag();
        CheckAndShowNextSoloSeriesStartText();
        CheckAndShowLockIcon();
        // Exactly one animation runs. A just-finished level gets the move from the previous
        // indicator to the current target; every other case gets the drop-in intro.
        if (_soloSeriesLevelCompleted)
        {
            _levelCompleteAnimCoroutine = StartCoroutine(PlaySoloSeriesLevelCompleteAnimation());
        }
        else
        {
            _soloSeriesIntroAnimCoroutine = StartCoroutine(PlayIntroAnimation());
        }
    }

    private void SetupBotName()
    {
        // Bot of the day as an index. When today's challenge is finished the screen previews the
        // next bot, wrapping from 6 back to 0. Example: index 6 completed becomes 7, which resets
        // to 0.
        int botIndex = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        if(IsSoloSeriesChallengeCompleted()) //completed
        {
            botIndex++;
            if(botIndex > 6)
            {
                botIndex = 0; //reset to first bot
            }
        }

        _soloBotNameText.text = SoloSeriesManager.instance.GetSoloBotProfile(botIndex).Name.ToUpper();
    }
    
    /// <summary>
    /// Switches the inner container colour and the gradient's top and bottom colours between the
    /// normal and greyscaled sets, depending on whether today's challenge is finished.
    /// </summary>
    private void SetupSoloSeriesContainer()
    {
        if(IsSoloSeriesChallengeCompleted())
        {
            _soloSeriesInnerContainer.color = CONTAINER_COLOR_GREYSCALED;

            _soloSeriesContainerWELRERENGradient.color1 = _soloSeriesContainerColorGreyscaled.colorTop;
            _soloSeriesContainerWELRERENGradient.color2 = _soloSeriesContainerColorGreyscaled.colorBottom;
        }
        else
        {
            _soloSeriesInnerContainer.color = CONTAINER_COLOR_NORMAL;

            _soloSeriesContainerWELRERENGradient.color1 = _soloSeriesContainerColorNormal.colorTop;
            _soloSeriesContainerWELRERENGradient.color2 = _soloSeriesContainerColorNormal.colorBottom;
        }
    }

    /// <summary>
    /// Sets the asset bundle for the Solo Bot Image. Also sets image position as per the data
    /// for rendering perspective.
    /// </summary>
    private void SetupSoloBotImage()
    {
        // Screen placement data for the bot comes from SoloStat, looked up by the RefId of the
        // profile returned for -1.
        var botData = SoloStat.GetSoloBotInfo(SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId);
        // Sprite names are 1-based, so bot index 2 gives "hd_solo_3". When finished, the greyscale
        // effect is on, the background is hidden, and the next bot is shown, wrapping 8 back to 1.
        // This matches the name wrap in SetupBotName.
        int index = 1 + (int)(SoloSeriesManager.instance.GetBotOfTheDay());
        if (IsSoloSeriesChallengeCompleted()) //completed
        {
            _soloBotBgImage.gameObject.SetActive(false);
            _soloBotGreyscaleEffect.enabled = true;
            index++;
            if (index > 7)
            {
                index = 1;
            }
        }
        else //(not completed)
        {
            _soloBotGreyscaleEffect.enabled = false;
        }
        _soloBotAssetLoad.AssetName = "hd_solo_" + index;
        _soloBotImage.sprite = _soloBotAssetLoad.GetSprite();
        _soloBotImage.SetNativeSize();
            
        // Position and scale come from the current bot's data even when the sprite shows the next
        // bot.
        _soloBotImage.transform.localPosition = new Vector3(botData.soloBotImageScreenData.XPos, botData.soloBotImageScreenData.YPos);
        _soloBotImage.transform.localScale = new Vector3(botData.soloBotImageScreenData.Scale, botData.soloBotImageScreenData.Scale, 1f);
        // The background name uses the bot of the day without the completed increment.
        _soloBotBgAssetLoad.AssetName = SOLO_BOT_BG_PREFIX + (1 + ((int)SoloSeriesManager.instance.GetBotOfTheDay())).ToString();
        _soloBotBgImage.sprite = _soloBotBgAssetLoad.GetSprite();
        _soloBotBgImage.SetNativeSize();
        _soloBotBgImage.transform.localScale = new Vector3(botData.soloBotImageScreenData.BgScale, botData.soloBotImageScreenData.BgScale, 1f);
        _soloBotBgImage.transform.localPosition = new Vector2(botData.soloBotImageScreenData.BgPosX,botData.soloBotImageScreenData.BgPosY);
    }

    /// <summary>
    /// When today's challenge is finished, the whole bar is hidden and no indicators are created.
    /// The list then stays empty, and only the intro's mystery box path uses it.
    /// </summary>
    private void SetupProgressBar()
    {
        if (IsSoloSeriesChallengeCompleted())
        {
            _progressBar.SetActive(false);
            return;
        }
        else
        {
            _progressBar.SetActive(true);
        }
        
        var progressBarContainerWidth = _baseProgressBarRT.sizeDelta.x;
        int noOfGamesPerSeries = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int levelLeft = SoloSeriesManager.instance.GetActiveGameLevel();
        bool seriesCompleted = SoloSeriesManager.instance.IsSoloSeriesComplete();

        // Outside a completed series this is the last finished level. It is used below to pick the
        // indicator the level complete animation will light up.
        int noOfIndicatorsToEnable = seriesCompleted ? noOfGamesPerSeries : levelLeft - 1; 
        
        for (int i = 0; i < noOfGamesPerSeries; i++)
        {
            // Spreads indicators evenly from the left edge. Example: width 500 with 5 games puts
            // i=2 at 200, and the offset moves it to 185.
            float placement = progressBarContainerWidth * i / noOfGamesPerSeries;
            float offsetCorrection = PROGRESS_BAR_INDICATOR_OFFSET_XPOS;

            GameObject progressBarLevelIndicatorObj = Instantiate(ProgressBarIndicatorPrefabGetter, _baseProgressBarRT);
            
            int levelNo = i + 1;
            // Levels below the active level start lit; all of them do once the series is complete.
            bool shouldBeEnabled = seriesCompleted || levelNo < levelLeft;
            progressBarLevelIndicatorObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(placement + offsetCorrection, 0f, 0f);
            progressBarLevelIndicatorObj.transform.localScale = PROGRESS_BAR_INDICATOR_SCALE;
            progressBarLevelIndicatorObj.SetActive(true);
            SoloSeriesProgressBarIndicator soloSeriesProgressBarIndicator = progressBarLevelIndicatorObj.GetComponent<SoloSeriesProgressBarIndicator>();

            // When a level was just finished, its indicator starts unlit so PlayEnableAnimation
            // can light it. Example: active level 3 of 5 means level 2 starts grey.
            if (levelNo == noOfIndicatorsToEnable && _soloSeriesLevelCompleted)
            {
                // To make sure that the proper level is deactivate and blue box is there instead.
                // Otherwise, the previous to previous(say level 5) will also become blue instead of level4 becoming gray
                shouldBeEnabled = false;
            }
            
            soloSeriesProgressBarIndicator.Init(levelNo, shouldBeEnabled);
            _soloSeriesProgressBarIndicatorsList.Add(soloSeriesProgressBarIndicator);
        }
        float fillAmount = 0f;
        // A completed series is shown full unless its final level was just finished, in which case
        // the fill animation supplies the last step.
        if (seriesCompleted && !_soloSeriesLevelCompleted)
        {
            fillAmount = MAX_PROGRESS_BAR_FILL_AMOUNT;
        }
        else
        {
            // This subtraction is there because we are currently showing previous level completion -> 
            // Ex. (2 level complete) is 2-1 = 1 which is still incomplete; 
            // Ex. (2 level complete) is 2-2 = 0 which is completed.
            int wordLeftCorrection = 1;
            if (_soloSeriesLevelCompleted && !seriesCompleted)
            {
                wordLeftCorrection = 2;
            }
            // Example with 5 games and active level 3: normally (3-1)*100/5+6 = 46. After a
            // just-finished level it is (3-2)*100/5+6 = 26, and the animation then fills to 46.
            fillAmount = ((levelLeft - wordLeftCorrection) * MAX_PROGRESS_BAR_FILL_AMOUNT / noOfGamesPerSeries) + PROGRESS_BAR_OFFSET;
        }
        _baseProgressBar.SetFillAmount(fillAmount);
    }

    /// <summary>
    /// Initialise the Play Solo Series button as per the state the user is in.
    /// </summary>
    private void SetupPlayButton()
    {
        // The button is hidden only when the final level was just finished and the screen was not
        // opened from the completed panel. In every other case it is shown and initialised.
        if (SoloSeriesManager.instance.IsSoloSeriesComplete() && _soloSeriesLevelCompleted && !_comingFromCompletedSoloSeriesPanel)
        {
            // Play button should not be visible in this situation
            _soloSeriesPlayButton.gameObject.SetActive(false);
            return;
        }
        else
        {
            _soloSeriesPlayButton.gameObject.SetActive(true);
            _soloSeriesPlayButton.Init();
        }
    }

    private void SetupUserProfileImage()
    {
        _userProfileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId), false);
    }

    /// <summary>
    /// Drops the profile frame onto the current level's indicator, or onto the mystery box once the
    /// series is complete. The frame fades in, moves down from the start height, and returns from a
    /// stretched X scale.
    /// </summary>
    private IEnumerator PlayIntroAnimation()
    {
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        int index = activeGameLevel - 1;

        // The active level is 1-based, so level 3 uses list index 2. The target Y is read from the
        // indicator's own final-position transform, or from the mystery box marker.
        GameObject currentSoloSeriesLevelIndicatorObj = SoloSeriesManager.instance.IsSoloSeriesComplete() ? _mysteryBox : _soloSeriesProgressBarIndicatorsList[index].gameObject;
        var finalYPos = !SoloSeriesManager.instance.IsSoloSeriesComplete() ? currentSoloSeriesLevelIndicatorObj.GetComponent<SoloSeriesProgressBarIndicator>().ProfileFrameFinalPosRectTransform.anchoredPosition.y: _mysteryBoxProfilePicTransformObj.transform.localPosition.y;

        var soloSeriesIndicatorRT = currentSoloSeriesLevelIndicatorObj.GetComponent<RectTransform>();
        var userProfileRT = _userProfileImage.GetComponent<RectTransform>();
        // Reparented without keeping world position, so anchored positions set below are relative
        // to the target indicator.
        userProfileRT.SetParent(soloSeriesIndicatorRT, false);

        if (SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            _userProfileImage.transform.localScale = USER_PROFILE_NORMAL_SCALE_MBOX;
        }
        _userProfileImage.gameObject.SetActive(true);

        // Waits a frame after activation before positioning and tweening.
        yield return new WaitForEndOfFrame();

        userProfileRT.anchoredPosition = USER_PROFILE_IMAGE_START_POS;
        var normalScaleX = SoloSeriesManager.instance.IsSoloSeriesComplete() ? USER_PROFILE_NORMAL_SCALE_MBOX.x : _userProfileImage.transform.localScale.x;
        // Example: on the mystery box the normal X scale is 0.52, so the frame starts at 0.624
        // wide and tweens back to 0.52.
        var squeezedScaleX = normalScaleX * PROFILE_FRAME_SKEW_SCALE;
        _userProfileImage.transform.localScale = new Vector3(squeezedScaleX, userProfileRT.localScale.y, 1f);
        _userProfileImageCanvasGroup.alpha = ALPHA_ZERO;

        _soloSeriesIntroAnimSequence.Append(_userProfileImageCanvasGroup.DOFade(ALPHA_FULL, PROFILE_FRAME_INTRO_FADE_IN_TIME));
        _soloSeriesIntroAnimSequence.Append(userProfileRT.DOAnchorPosY(finalYPos, PROFILE_FRAME_INTRO_Y_POS_MOVE_TIME)
                                                                         .SetEase(Ease.Linear));
        // The delay is added on top of the sequence ordering, so the unskew starts after the
        // preceding move plus this extra wait.
        _soloSeriesIntroAnimSequence.Append(_userProfileImage.transform.DOScaleX(normalScaleX, PROFILE_FRAME_INTRO_UNSKEW_TIME)
                                                              .SetDelay(PROFILE_FRAME_INTRO_Y_POS_MOVE_TIME));
    }

    /// <summary>
    /// Moves the profile frame from the indicator of the level just finished to the next target.
    /// Along the way it animates the bar fill, lights that indicator, switches the bot to its happy
    /// art and, when the series is complete, opens the reward UI.
    /// </summary>
    private IEnumerator PlaySoloSeriesLevelCompleteAnimation()
    {
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        // While the series continues, the finished level is active level minus 1 (index minus 2).
        // Once complete, the finished level's index equals activeGameLevel - 1, the same as
        // currentIndex, and the next target is the mystery box.
        int decrementer = SoloSeriesManager.instance.IsSoloSeriesComplete() ? 1 : 2;
        int prevLevelIndex = activeGameLevel - decrementer;
        int currentIndex = activeGameLevel - 1;

        // Stops with a logged error instead of indexing out of range, for example when the active
        // level is 1 with the series still running, giving -1.
        if (prevLevelIndex < 0 || currentIndex == _soloSeriesProgressBarIndicatorsList.Count)
        {
            PSGameUtil.LoggerError(nameof(SoloSeriesScreen), "PlayProfilePictureLevelCompleteAnimation",
                $"Either prev Level Index  is negative or Current Index is wrong. Please fix the issue. {prevLevelIndex} : {currentIndex} : {SoloSeriesManager.instance.GetActiveGameLevel()} : {SoloSeriesManager.instance.GetNoOfGamesToPlay()} : {SoloSeriesManager.instance.IsSoloSeriesComplete()}");
            yield break;
        }

        SoloSeriesProgressBarIndicator previousSoloSeriesLevelIndicator = _soloSeriesProgressBarIndicatorsList[prevLevelIndex];

        var userProfileRT = _userProfileImage.GetComponent<RectTransform>();
        // Captured before reparenting so the Y stretch later returns to this scale; on the mystery
        // box path the fixed box scale is used.
        var normalScale = SoloSeriesManager.instance.IsSoloSeriesComplete() ? USER_PROFILE_NORMAL_SCALE_MBOX : _userProfileImage.transform.localScale;
        
        userProfileRT.SetParent(previousSoloSeriesLevelIndicator.transform, false);
        _userProfileImage.gameObject.SetActive(true);
        _userProfileImageCanvasGroup.alpha = ALPHA_FULL;

        yield return new WaitForEndOfFrame();

        userProfileRT.anchoredPosition = USER_PROFILE_IMAGE_FINAL_POS;
        int gameLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        // Target fill matches the value SetupProgressBar would show with no just-finished level,
        // so the bar grows by one level's share.
        float fillAmount = SoloSeriesManager.instance.IsSoloSeriesComplete() ? MAX_PROGRESS_BAR_FILL_AMOUNT : (((activeGameLevel - 1) * MAX_PROGRESS_BAR_FILL_AMOUNT) / gameLevels) + PROGRESS_BAR_OFFSET;

        //to make sure the progress bar tween starts after profile image frame fade/move.
        yield return new WaitForSeconds(WAIT_BEFORE_PROGRESS_FILL_ANIM_TIME);

        // Each step is awaited in turn. The bar fills, then the finished level's indicator lights
        // up, then the bot art changes.
        yield return StartCoroutine(_baseProgressBar.PlayFillAnimation(fillAmount, PROGRESS_BAR_FILL_ANIM_TIME));

        yield return new WaitForSeconds(CUSTOM_WAIT_TIME);
        yield return StartCoroutine(previousSoloSeriesLevelIndicator.PlayEnableAnimation());

        yield return new WaitForSeconds(CUSTOM_WAIT_TIME);

        var soloBotStat = SoloStat.GetSoloBotInfo(SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId);
        // Happy art uses the bot of the day's 1-based number with SOLO_BOT_HAPPY_PREFIX; placement
        // comes from the happy fields of the bot data.
        _soloBotAssetLoad.AssetName = SOLO_BOT_HAPPY_PREFIX + (1 + ((int)SoloSeriesManager.instance.GetBotOfTheDay())).ToString();
        _soloBotImage.sprite = _soloBotAssetLoad.GetSprite(false, true);
        _soloBotImage.transform.localPosition = new Vector3(soloBotStat.soloBotImageScreenData.HappyPosX, soloBotStat.soloBotImageScreenData.HappyPosY, 0f);
        _soloBotImage.transform.localScale = new Vector3(soloBotStat.soloBotImageScreenData.HappyScale, soloBotStat.soloBotImageScreenData.HappyScale);
        _soloBotBgImage.transform.localScale = new Vector3(soloBotStat.soloBotImageScreenData.BgHappyScale, soloBotStat.soloBotImageScreenData.BgHappyScale, 1);
        _soloBotBgImage.transform.localPosition = new Vector3(soloBotStat.soloBotImageScreenData.BgHappyPosX, soloBotStat.soloBotImageScreenData.BgHappyPosY, 0f);

        yield return new WaitForSeconds(CUSTOM_WAIT_TIME);

        _levelCompleteAnimSequence.Append(userProfileRT.DOAnchorPosY(USER_PROFILE_IMAGE_START_POS.y, USER_PROFILE_LEVEL_COMPLETE_MOVE_TIME)
                                                                        .SetEase(Ease.Linear));

        // The waits in this coroutine match the durations appended to the sequence, so later steps
        // start roughly when each tween ends.
        yield return new WaitForSeconds(USER_PROFILE_LEVEL_COMPLETE_MOVE_TIME);

        GameObject currentSoloSeriesIndicatorGameObject = SoloSeriesManager.instance.IsSoloSeriesComplete() ? _mysteryBox : _soloSeriesProgressBarIndicatorsList[currentIndex].gameObject;
        float profileFrameFinalXPos;
        float profileFrameFinalYPos;
        if (!SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            // Y is read locally because the frame is reparented before the Y tween. X is read in
            // world space because DOMoveX runs while the frame is still under the old indicator.
            profileFrameFinalYPos =
                currentSoloSeriesIndicatorGameObject.GetComponent<SoloSeriesProgressBarIndicator>().ProfileFrameFinalPosRectTransform.localPosition.y;
            profileFrameFinalXPos =
                currentSoloSeriesIndicatorGameObject.GetComponent<SoloSeriesProgressBarIndicator>().ProfileFrameFinalPosRectTransform.position.x;
        }
        else
        {
            profileFrameFinalYPos = _mysteryBoxProfilePicTransformObj.transform.localPosition.y;
            profileFrameFinalXPos = _mysteryBoxProfilePicTransformObj.transform.position.x;
        }
        

        _levelCompleteAnimSequence.Append(_userProfileImage.transform.DOMoveX(profileFrameFinalXPos, USER_PROFILE_LEVEL_COMPLETE_MOVE_X_TIME));

        float skewScaleY = normalScale.y * PROFILE_FRAME_SKEW_SCALE;
        _levelCompleteAnimSequence.Append(_userProfileImage.transform.DOScaleY(skewScaleY, USER_PROFILE_LEVEL_COMPLETE_SKEW_SCALE_TIME));

        yield return new WaitForSeconds(USER_PROFILE_LEVEL_COMPLETE_MOVE_X_TIME);

        CheckAndShowReadyForTomorrowText(true);

        // Reparented without the false flag, so the frame keeps its world position and then drops
        // into place in the new parent's space.
        _userProfileImage.transform.SetParent(currentSoloSeriesIndicatorGameObject.transform);

        yield return new WaitForEndOfFrame();

        _levelCompleteAnimSequence.Append(userProfileRT.DOAnchorPosY(profileFrameFinalYPos, USER_PROFILE_LEVEL_COMPLETE_MOVE_TIME)
                                                                         .SetEase(Ease.Linear));
        _levelCompleteAnimSequence.Append(_userProfileImage.transform.DOScaleY(normalScale.y, USER_PROFILE_LEVEL_COMPLETE_UNSKEW_SCALE_TIME));

        // Lets the final drop finish before the reward UI appears; that UI is shown only when the
        // whole series is complete.
        yield return new WaitForSeconds(REWARD_SCREEN_SHOW_WAIT_TIME);
        if (SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            SoloSeriesUIController.instance.ShowSoloSeriesRewardUI();
        }
    }

    /// <summary>
    /// This function is being called from the Result screen to let the solo series screen know that
    /// a level was completed, so that the level complete animation is played instead of the intro animation.
    /// </summary>
    public static void OnSoloSeriesLevelComplete()
    {
        _soloSeriesLevelCompleted = true;
    }

    public void InfoButtonClicked()
    {
        // Logs the info tap with the active level for tracking, then opens the info popup.
        Track.TrackCounter("dialog", "", "", "solo_level_screen", "info", SoloSeriesManager.instance.GetActiveGameLevelForTracking().ToString(),
            "", "", "");
        SoloSeriesUIController.instance.ShowInfoPopup();
    }

    /// <summary>
    /// When today's challenge is finished, shows the time text for the next series from
    /// SoloSeriesUIController; otherwise hides it.
    /// </summary>
    private void CheckAndShowNextSoloSeriesStartText()
    {
        if (IsSoloSeriesChallengeCompleted())
        {
            _nextSoloSeriesStartTimeText.gameObject.SetActive(true);
            _nextSoloSeriesStartTimeText.text = SoloSeriesUIController.instance.GetStartTimerTextString();
            return;
        }
        else
        {
            _nextSoloSeriesStartTimeText.gameObject.SetActive(false);
        }
    }

    private void SetupSoloBotText()
    {
        // Finished challenge shows the fixed come-back text. Right after or while returning to a
        // completed series the line is hidden. Otherwise it shows an entry from the bot's text
        // array, chosen by the manager's index.
        if (IsSoloSeriesChallengeCompleted())
        {
            _soloBotText.text = COME_BACK_TEXT;
            return;
        }
        else
        {
            if (SoloSeriesManager.instance.IsSoloSeriesComplete() && (_soloSeriesLevelCompleted || _comingFromCompletedSoloSeriesPanel))
            {
                _soloBotText.gameObject.SetActive(false);
            }
            else
            {
                var botData = SoloStat.GetSoloBotInfo(SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId);
                int botTextIndex = SoloSeriesManager.instance.GetSoloBotTextIndex();
                _soloBotText.text = botData.soloBotTextArr[botTextIndex];
            }
        }
    }

    /// <summary>
    /// The completed tag appears in the same two states that hide the bot text.
    /// </summary>
    private void CheckAndShowCompletedTag()
    {
        if (SoloSeriesManager.instance.IsSoloSeriesComplete() && (_soloSeriesLevelCompleted || _comingFromCompletedSoloSeriesPanel))
        {
            _completedTag.SetActive(true);
        }
        else
        {
            _completedTag.SetActive(false);
        }
    }

    /// <summary>
    /// Lock icon shows only for a finished challenge.
    /// </summary>
    private void CheckAndShowLockIcon()
    {
        if (IsSoloSeriesChallengeCompleted())
        {
            _lockIcon.SetActive(true);
        }
        else
        {
            _lockIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the countdown when the challenge is finished; otherwise fills it with the end-time
    /// string from SoloSeriesUIController.
    /// </summary>
    private void SetupTimerText()
    {
        if (IsSoloSeriesChallengeCompleted())
        {
            _timerText.gameObject.SetActive(false);
        }
        else
        {
            _timerText.gameObject.SetActive(true);
            _timerText.text = SoloSeriesUIController.instance.GetEndTimerTextString();
        }
    }

    private void CheckAndShowReadyForTomorrowText(bool show = false)
    {
        // Needs a complete series plus either an explicit request or arrival from the completed
        // panel.
        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && (show || _comingFromCompletedSoloSeriesPanel))
        {
            _readyForTomorrowTextLabel.SetActive(true);
        }
        else
        {
            _readyForTomorrowTextLabel.SetActive(false);
        }
    }

    /// <summary>
    /// This function is to determine whether the Solo Series Challenge for the day are complete or not.
    /// It will return true only if all the levels are played and the screen is neither showing a just
    /// completed level nor opened from the completed solo series panel.
    /// </summary>
    /// <returns></returns>
    private bool IsSoloSeriesChallengeCompleted()
    {
        // True only when all levels are done and neither flag is set. A complete series shown just
        // after its final level, or from the completed panel, therefore still looks active rather
        // than locked.
        return SoloSeriesManager.instance.IsSoloSeriesComplete() && !_soloSeriesLevelCompleted && !_comingFromCompletedSoloSeriesPanel;
    }

    /// <summary>
    /// Only records a tracking event; the tap has no other effect on the screen.
    /// </summary>
    public void TimerClicked()
    {
        Track.TrackCounter("dialog", "", "", "solo_level_screen", "timer", SoloSeriesManager.instance.GetActiveGameLevelForTracking().ToString(),
            "", "", "");
    }
    
    /// <summary>
    /// This function needs to be called by the hardware back button press.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        // With no popup open, back goes to the game modes screen; otherwise the base class handles
        // the press.
        if(Popups.Count == 0)
        {
        // showing game mode screen on pressing hardware back
            PSScreenManager.ShowScreen<GameModesScreen>();
        }
        else
        {
            base.HardwareBackButtonPressed();
        }
    }

    /// <summary>
    /// Stops both stored coroutines and kills sequences still playing. StopAllCoroutines also ends
    /// nested coroutines started here, such as the fill and enable animations.
    /// </summary>
    private void OnDisable()
    {
        if(_levelCompleteAnimCoroutine != null)
        {
            StopCoroutine(_levelCompleteAnimCoroutine);
            _levelCompleteAnimCoroutine = null;
        }

        if(_soloSeriesIntroAnimCoroutine != null)
        {
            StopCoroutine(_soloSeriesIntroAnimCoroutine);
            _soloSeriesIntroAnimCoroutine = null;
        }

        if(_levelCompleteAnimSequence != null && _levelCompleteAnimSequence.IsPlaying())
        {
            _levelCompleteAnimSequence.Kill();
            _levelCompleteAnimSequence = null;
        }

        if(_soloSeriesIntroAnimSequence != null && _soloSeriesIntroAnimSequence.IsPlaying())
        {
            _soloSeriesIntroAnimSequence.Kill();
            _soloSeriesIntroAnimSequence = null;
        }
        StopAllCoroutines();
        // Clears the static flag so the next showing plays the intro unless
        // OnSoloSeriesLevelComplete is called again.
        _soloSeriesLevelCompleted = false;
    }
}
