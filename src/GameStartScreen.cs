/*
 * Shows the versus screen before a multiplayer match and hides itself once its intro animation has
 * finished. Initialize must receive the MultiPlayerGame before PostShow runs, because PostShow,
 * the animation and SetupProfilePicture all read _mpGame. PostShow loads both profiles, sets the
 * background by game type, fills in the pictures, picks the next quick tip from a counter stored
 * in PlayerPrefs and shows the match-of-the-day ribbon. It then builds one DOTween sequence inside
 * a coroutine that either slides in a known opponent or scrolls a strip of random bot faces. A
 * static event lets other code reparent the final opponent image on every live instance.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using WellaLor;
using System.Collections;
using WELREREN;
using OSA.Utils;
using OSA;
using Coffee.UIExtensions;

public class GameStartScreen : PopupScreen
{
    /// <summary>
    /// Target anchored Y values and timings for the random-opponent strip: it scrolls to the offset
    /// position over 0.9 s, then snaps to the final position within 0.03 s.
    /// </summary>
    private const float IMAGE_CONTAINER_OFFSET_POS = 2519f;
    private const float IMAGE_CONTAINER_FINAL_POS = 2413f;
    private const float IMAGE_CONTAINER_ANIM_TIME = 0.9f;
    private const float IMAGE_CONTAINER_SETTLE_DURATION = 0.03f;
    /// <summary>
    /// Added to the player's final position and subtracted from the opponent's, so the pictures
    /// overshoot toward the centre by 100 units before they settle back.
    /// </summary>
    private static readonly Vector3 PROFILE_PIC_MOVE_MARGIN = new Vector3(100f, 0f);
    private static readonly Vector3 PLAYER_PROFILE_PIC_ROTATION = new Vector3(0f, 0f, -15f);
    private static readonly Vector3 OPPONENT_PROFILE_PIC_ROTATION = new Vector3(0f, 0f, 15f);
    private static readonly Vector3 GLOW_SCALE_MID = new Vector3(3f, 1f);
    private static readonly Vector3 GLOW_SCALE_FINAL = new Vector3(0.3f, 0.1f);
    private static readonly Vector3 PROFILE_PIC_INITIAL_SCALE = new Vector3(1.4f, 1.4f);
    private static readonly Vector3 VS_IMAGE_INITIAL_SCALE = new Vector3(4f, 4f);
    private static readonly Vector3 LINE_SCALE_FINAL_VALUE = new Vector3(2.3f, 10f);

    private const string QUICK_TIP_INDEX_PLAYERPREF = "quickTipIndex";

    private const string QUICK_TIP_ASSET_PREFIX = "quickTip_";

    /// <summary>
    /// Indices 2 and 3 are the two "free Swap" tips in QUICK_TIP_TEXTS. The rotation treats them as
    /// one slot, and only index 2 is ever picked.
    /// </summary>
    private const int QUICK_TIP_INDEX_SWAP_2 = 2;

    /// <summary>
    /// Marks the upper end of the swap slot, so a tip after either swap index always resumes at 3 +
    /// 1 = 4.
    /// </summary>
    private const int QUICK_TIP_INDEX_SWAP_1 = 3;
    
    private const float ANIMATION_DELAY = 0.4f;
    private const float OPPONENT_ANIMATION_DELAY = 0.6f;
    private const float RANDOM_OPPONENT_ANIMATION_DELAY = 0.7f;
    private const float PROFILE_PICS_MOVE_DURATION = 0.2f;
    private const float PROFILE_PICS_FADE_DURATION = 0.2f;
    private const float VS_IMAGE_SCALE_DURATION = 0.2f;
    private const float VS_IMAGE_SCALE = 1.5f;
    /// <summary>
    /// TextMeshPro margins in left, top, right, bottom order. The -90 top margin applies only while
    /// "Choosing Opponent" is shown and is reset to zero when the real name appears.
    /// </summary>
    private readonly Vector4 NORMAL_TEXT_BOX_MARGIN = new Vector4(0f, 0f, 0f, 0f);
    private readonly Vector4 RANDOM_OPPONENT_SELECT_TEXT_BOX_MARGIN = new Vector4(0f, -90f, 0f, 0f);
    private const string CHOOSING_OPPONENT_TEXT = "Choosing Opponent";

    
    private const float SHINE_EFFECT_DURATION = 0.9f;
    private const float SHINE_EFFECT_START_VALUE = 0.0f;
    private const float SHINE_EFFECT_END_VALUE = 1f;
    
    private const float MASKED_IMAGES_MOVE_TIME = 0.1f;
    private const float GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY = 0.09f;
    private const float HOLLOW_CIRCLE_END_SCALE = 2.5f;
    private const float TIPS_SECTION_FADE_DURATION = 0.5f;
    private const float SHINE_EFFECT_START_TIME = 1.6f;
    private const float GLOW_START_TIME = 0.9f;
    private const float GLOW_MOVE_TIME = 1.1f;
    /// <summary>
    /// The order matters: index + 1 is both the quickTip_ sprite suffix and the value sent to
    /// tracking, and indices 2 and 3 take part in the swap-slot handling.
    /// </summary>
    private static readonly string[] QUICK_TIP_TEXTS = new string[]
    {
        "Word Score is total of Letter value",
        "DL Doubles the score of a letter",
        "Get 2 free Swaps per Round!",
        "Get 1 free Swap per Round!",
        "TL Triples the score of a letter",
        "Earn coins by completing Quests",
        "DW Doubles the score of a word",
        "Bingo increases your win chance by 88%",
        "TW Triples the score of a word",
        "Remind others to play fast with Nudge"
    };
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private ProfileImage _opponentProfileImage;

    [SerializeField] private WELRERENText _quickTipText;

    [SerializeField] private WELRERENImage _quickTipImage;

    [SerializeField] private WELRERENText _opponentNameText;

    [SerializeField] private Transform _finalOpponentImageTransform;

    [SerializeField] private AssetLoad _backgroundAssetLoad;

    [SerializeField] private WELRERENImage _backgroundImageMask1;
    [SerializeField] private WELRERENImage _backgroundImageMask2;
    [SerializeField] private RectTransform _finalOpponentImageRT;
    [SerializeField] private RectTransform _opponentImageContainer;
    [SerializeField] private GameObject _opponentImagesContainer;

    /// <summary>
    /// -1 means no tip has been chosen yet. InitQuickTipSection replaces it before it is used as an
    /// array index.
    /// </summary>
    private int _currentQuickTipIndexToShow = -1;
    
    private MultiPlayerGame _mpGame;
    private ProfileData _userProfileData;
    private ProfileData _opponentProfileData;
    
    [Space]
    [Header("GAME START SCREEN ANIMATION REFERENCES")]
    [SerializeField] private WELRERENText _playerName;
    [SerializeField] private WELRERENText _opponentName;
    [SerializeField] private GameObject _vsImage;
    [SerializeField] private GameObject _hollowCircle;
    [SerializeField] private CanvasGroup _tipsCanvasGroup;
    [SerializeField] private GameObject _motdRibbon;
    [SerializeField] private ParticleSystem _particle;
    [SerializeField] private RectTransform _maskImage1;
    [SerializeField] private RectTransform _maskImage2;
    [SerializeField] private GameObject _line1;
    [SerializeField] private RectTransform _line1RT;
    [SerializeField] private CanvasGroup _line1CG;
    [SerializeField] private UIShiny _playerUIShiny;

    [SerializeField] private RectTransform _glow1;
    [SerializeField] private RectTransform _glow1RTfinal;
    [SerializeField] private RectTransform _glow1RTMid;
    [SerializeField] private RectTransform _glow2;
    [SerializeField] private RectTransform _glow2RTfinal;
    [SerializeField] private RectTransform _glow2RTMid;

    [Space]
    [Header("OPPONENT SELECTOR ANIMATION REFERENCES")]
    [SerializeField] private RectTransform _randomGuestImageContainerRT;
    [SerializeField] private WELRERENImage[] _randomGuestImages;
    [SerializeField] private UIShiny _finalProfileUIShiny;

    /// <summary>
    /// Static, so RaiseOnSetupProfilePicture reaches every instance subscribed between its Awake
    /// and OnDestroy.
    /// </summary>
    private static event System.Action OnSetupProfilePicture;

    public static void RaiseOnSetupProfilePicture() 
    {
        OnSetupProfilePicture?.Invoke();
    }
    private void Awake()
    {
        OnSetupProfilePicture += SetupProfilePicture;
    }

    private void OnDestroy()
    {
        OnSetupProfilePicture -= SetupProfilePicture;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // _mpGame is taken only when exactly one MultiPlayerGame is passed. Otherwise it keeps its
        // earlier value, and all parameters still go to the base class.
        if (parameters.Length == 1 && parameters[0] is MultiPlayerGame multiPlayerGame)
        {
            _mpGame = multiPlayerGame;
        }
        return base.Initialize(parameters);
    }

    public override void PostShow() 
    {
        base.PostShow();

        // Profiles are read here rather than in Initialize. InitProfilePictures and the opponent
        // name set at 1.6 s depend on these fields.
        _userProfileData = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId);
        _opponentProfileData = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId());

        SetupBackgroundImage();
        InitProfilePictures();
        InitQuickTipSection();
        CheckAndShowMotdRibbon();

        // StartCoroutine runs PlayAnimation straight away up to its only yield, so the whole
        // sequence is built and running before the viewed flag is set.
        StartCoroutine(PlayAnimation());
        _mpGame.CurrentPlayer.IsGameStartScreenViewed = true;
    }

    private void SetupBackgroundImage()
    {
        // Solo-bot games load "SoloSeriesBg" from the gs_solo bundle; every other game type loads
        // "88_Bhutan" from commonbg. Both masks get the sprite through separate GetSprite calls.
        _backgroundAssetLoad.AssetName = (_mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT) ?
            "SoloSeriesBg" : "88_Bhutan";
        _backgroundAssetLoad.Bundle = (_mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT) ?
            PSAssetLoader.Bundle.gs_solo : PSAssetLoader.Bundle.commonbg;
        _backgroundImageMask1.sprite = _backgroundAssetLoad.GetSprite(true, true);
        _backgroundImageMask2.sprite = _backgroundAssetLoad.GetSprite(true, true);
    }

    private void AssignRandomOpponentImages() 
    {
        // Draws bots until ten distinct refIds are collected. A duplicate draw skips the
        // increment, so it is drawn again rather than counted.
        var randomOppCount = 10;
        var randomOppRefIds = new System.Collections.Generic.List<string>();
        int i = 0;

        while (i < randomOppCount) 
        {
            var opp = BotStats.GetRandomBotToPlay() as ProfileData;

            if (randomOppRefIds.Contains(opp.RefId)) 
            {
                continue;
            }
            randomOppRefIds.Add(opp.RefId);

            i += 1;
        }

        var randomOppRefIdCount = randomOppRefIds.Count;

        // The length check sits in the loop condition, so sprites are assigned only when the
        // serialized image array holds exactly ten entries; any other size leaves every image
        // unchanged.
        for (int j = 0; j < _randomGuestImages.Length && _randomGuestImages.Length == randomOppRefIdCount; j++) 
        {
            _randomGuestImages[j].sprite = ImageDataSet.imageDataSet.GetSpriteFromRefIdSpriteMap(randomOppRefIds[j]);
        }
    }

    /// <summary>
    /// Overridden with an empty body, so the hardware back button does nothing while this screen is
    /// shown.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }

    private void InitProfilePictures()
    {
        _userProfileImage.Setup(_userProfileData, false, true);
        _opponentProfileImage.Setup(_opponentProfileData, false, false);
    }

    private void InitQuickTipSection()
    {
        _currentQuickTipIndexToShow = GetCurrentQuickTipIndexToShow();

        // Guards the array lookup. GetCurrentQuickTipIndexToShow returns 0 when nothing is stored,
        // and wraps 10 back to 0.
        if (_currentQuickTipIndexToShow >= QUICK_TIP_TEXTS.Length || _currentQuickTipIndexToShow == -1)
        {
            _currentQuickTipIndexToShow = 0;
        }

        // The index is saved before the sprite and text are loaded, so the next screen moves on
        // from this tip.
        SaveCurrentQuickTipIndex();

        _quickTipImage.sprite = GetSpriteForQuickTipSection();

        _quickTipText.text = GetTextForQuickTipSection();

        // Tracking reports the tip 1-based, matching the sprite suffix; for example, index 4 is
        // sent as "5" and loads "quickTip_5".
        var quicktipIndexIncremented = _currentQuickTipIndexToShow + 1;
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "game_screen_view", "", quicktipIndexIncremented.ToString(), _mpGame.GetOpponentRefIdForTracking());
    }

    private int GetLastShownQuickTipIndex()
    {
        // -1 signals that no key exists. GetCurrentQuickTipIndexToShow checks HasKey itself, so
        // the sentinel does not steer its branches.
        if (!PlayerPrefs.HasKey(QUICK_TIP_INDEX_PLAYERPREF))
        {
            return -1;
        }

        return PlayerPrefs.GetInt(QUICK_TIP_INDEX_PLAYERPREF);
    }

    /// <summary>
    /// This picks the tip after the last one shown, but passes through the swap slot only once.
    /// With no stored value it returns 0. Otherwise it gives last + 1, jumps from a swap tip (2 or
    /// 3) straight to 4, folds a landing on 2 or 3 to 2, and wraps at the end. Example order:
    /// 0,1,2,4,5,6,7,8,9,0. This method never returns 3.
    /// </summary>
    private int GetCurrentQuickTipIndexToShow()
    {
        var lastShownQuickTipIndex = GetLastShownQuickTipIndex();
        var quickTipIndex = -1;

        if (PlayerPrefs.HasKey(QUICK_TIP_INDEX_PLAYERPREF))
        {
            if (IsQuickTipIndexOfTypeSwap(lastShownQuickTipIndex))
            {
                // Traces: a stored 1 gives 2, which stays 2; a stored 2 or 3 gives 4; a stored 9
                // gives 10, which wraps to 0.
                quickTipIndex = QUICK_TIP_INDEX_SWAP_1 + 1;
            }
            else
            {
                quickTipIndex = lastShownQuickTipIndex + 1;
            }

            if (IsQuickTipIndexOfTypeSwap(quickTipIndex))
            {
                quickTipIndex = QUICK_TIP_INDEX_SWAP_2;
            }

            if (quickTipIndex >= QUICK_TIP_TEXTS.Length)
            {
                quickTipIndex = 0;
            }
        }
        else
        {
            quickTipIndex = 0;
        }
        return quickTipIndex;
    }

    private Sprite GetSpriteForQuickTipSection()
    {
        Sprite spriteToLoad = null;

        // Names are 1-based, so tip 0 loads "quickTip_1" from the "gameboard" asset group.
        var spriteName = QUICK_TIP_ASSET_PREFIX + (_currentQuickTipIndexToShow + 1).ToString();

        spriteToLoad = WordOnAssetLoader.LoadAsset(spriteToLoad, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, spriteName, "gameboard", false) as Sprite;

        return spriteToLoad;
    }

    private string GetTextForQuickTipSection()
    {
        return QUICK_TIP_TEXTS[_currentQuickTipIndexToShow];
    }

    private void SaveCurrentQuickTipIndex()
    {
        PlayerPrefs.SetInt(QUICK_TIP_INDEX_PLAYERPREF, _currentQuickTipIndexToShow);
        PlayerPrefs.Save();
    }

    private bool IsQuickTipIndexOfTypeSwap(int quickTipIndex)
    {
        // Both swap indices count as one slot, so a stored 3 from earlier data is handled the same
        // way as a stored 2.
        if (quickTipIndex == QUICK_TIP_INDEX_SWAP_1 || quickTipIndex == QUICK_TIP_INDEX_SWAP_2)
        {
            return true;
        }

        return false;
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // The game-action-complete event is raised right after the base outro is started, so
        // listeners can continue the game flow.
        base.OutroAnimation(outroCallback);
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }

    private void CheckAndShowMotdRibbon()
    {
        // A null game skips the ribbon here, unlike the other PostShow steps, which dereference
        // _mpGame directly.
        if (_mpGame != null && _mpGame.IsMultiPlayerGameMatchOfTheDay())
        {
            _motdRibbon.SetActive(true);
        }
    }

    private IEnumerator PlayAnimation()
    {
        var playerProfileImageRT = _userProfileImage.GetComponent<RectTransform>();
        var opponentProfileImageRT = _opponentProfileImage.GetComponent<RectTransform>();
        var playerImageFinalPos = playerProfileImageRT.localPosition;
        var oppImageFinalPos = opponentProfileImageRT.localPosition;

        // Start positions sit off screen and are derived from the laid-out final positions.
        // Screen.width / 2 is integer division. With width 1080, picture width 300 and final x
        // values of -200 and 200, the player starts at x -1240 and the opponent at x 1380.
        var playerImageInitialPos = playerImageFinalPos + new Vector3(x: playerImageFinalPos.x - (Screen.width / 2) - playerProfileImageRT.rect.width, y: 0);
        var oppImageInitialPos = oppImageFinalPos + new Vector3(x: Screen.width - oppImageFinalPos.x + playerProfileImageRT.rect.width, y: 0);

        var vsImageRT = _vsImage.GetComponent<RectTransform>();
        var vsImageCG = _vsImage.GetComponent<CanvasGroup>();

        
        // In the random-select path the pictures keep their laid-out position and scale; they are
        // hidden instead and shown again at 0.7 s.
        if (!_mpGame.ShowRandomOpponentSelectAnimation)
        {
            playerProfileImageRT.localPosition = playerImageInitialPos;
            opponentProfileImageRT.localPosition = oppImageInitialPos;
            playerProfileImageRT.localScale = PROFILE_PIC_INITIAL_SCALE;
            opponentProfileImageRT.localScale = PROFILE_PIC_INITIAL_SCALE;
        }
        
        
        // Names, tips, VS image and hollow circle start hidden or enlarged so the sequence can
        // reveal them. Running these resets again clears state left from an earlier play.
        _playerName.alpha = 0f;
        _opponentName.alpha = 0f;
        _tipsCanvasGroup.alpha = 0f;
        _vsImage.SetActive(false);
        _hollowCircle.SetActive(false);
        vsImageRT.localScale = VS_IMAGE_INITIAL_SCALE;

        // Items are placed at absolute times with Insert. Join runs a tween alongside the last
        // inserted one, and delay accumulates: 0.4, 0.6, 0.8 and 1.0 s here, then 1.9, 2.0 and
        // 2.09 s.
        var sequence = DOTween.Sequence();
        var delay = ANIMATION_DELAY;
        var preDefinedOpponentDelay = OPPONENT_ANIMATION_DELAY;
        var randomOpponentDelay = RANDOM_OPPONENT_ANIMATION_DELAY;

        sequence.InsertCallback(delay, () =>
        {
            _vsImage.SetActive(true);
            SoundController.instance.PlayGameStartScreenSound();
        });

        // The VS image shrinks from 4x to normal size between 0.4 s and 0.6 s.
        sequence.Insert(delay, vsImageRT.DOScale(Vector3.one, duration: VS_IMAGE_SCALE_DURATION));

        delay += VS_IMAGE_SCALE_DURATION;
        // At 0.6 s the particles start and the VS image pops to 1.5x. That tween runs on its own
        // outside the sequence and is reset to 1 at 0.8 s.
        sequence.InsertCallback(delay, () =>
        {
            _particle.Play();
            vsImageRT.DOScale(VS_IMAGE_SCALE, duration: VS_IMAGE_SCALE_DURATION);
            _hollowCircle.SetActive(true);
        });
        
        // The line and glow start at a fixed 0.7 s in both opponent paths. The time uses the
        // random-opponent delay constant directly rather than the running delay.
        sequence.InsertCallback(RANDOM_OPPONENT_ANIMATION_DELAY, () => 
        {
            _line1.SetActive(true);
            _line1RT.DOScale(LINE_SCALE_FINAL_VALUE, 0.2f);
            _glow1.gameObject.SetActive(true);
            _glow2.gameObject.SetActive(true);
        });

        // Each glow has two legs: to its Mid marker with a 3x1 stretch from 0.9 to 1.1 s, then to
        // its final marker shrinking to 0.3x0.1 until 1.3 s. World positions are read when the
        // sequence is built.
        sequence.Insert(GLOW_START_TIME, _glow1.DOMove(new Vector3(_glow1RTMid.position.x, _glow1RTMid.position.y), 0.2f));
        sequence.Join(_glow1.DOScale(GLOW_SCALE_MID, 0.2f));

        sequence.Insert(GLOW_MOVE_TIME, _glow1.DOMove(new Vector3(_glow1RTfinal.position.x, _glow1RTfinal.position.y), 0.2f));
        sequence.Join(_glow1.DOScale(GLOW_SCALE_FINAL, 0.2f));

        sequence.Insert(GLOW_START_TIME, _glow2.DOMove(new Vector3(_glow2RTMid.position.x, _glow2RTMid.position.y), 0.2f));
        sequence.Join(_glow2.DOScale(GLOW_SCALE_MID, 0.2f));

        sequence.Insert(GLOW_MOVE_TIME, _glow2.DOMove(new Vector3(_glow2RTfinal.position.x, _glow2RTfinal.position.y), 0.2f));
        sequence.Join(_glow2.DOScale(GLOW_SCALE_FINAL, 0.2f));

        // 1.3 s is when the second glow leg ends, so both glows are switched off just as they
        // arrive.
        sequence.InsertCallback(1.3f, () => 
        {
            _glow1.gameObject.SetActive(false);
            _glow2.gameObject.SetActive(false);
        });

        delay += VS_IMAGE_SCALE_DURATION;
        // At 0.8 s the VS image returns to normal size, while the tips section and both names fade
        // in.
        sequence.InsertCallback(delay, () =>
        {
            vsImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION);
            _tipsCanvasGroup.DOFade(1, TIPS_SECTION_FADE_DURATION);
            _playerName.DOFade(1, VS_IMAGE_SCALE_DURATION);
            _opponentName.DOFade(1, VS_IMAGE_SCALE_DURATION);
        });

        delay += VS_IMAGE_SCALE_DURATION;
        // Between 1.0 s and 1.2 s the hollow circle grows to 2.5x and fades out.
        sequence.Insert(delay, _hollowCircle.GetComponent<RectTransform>().DOScale(HOLLOW_CIRCLE_END_SCALE, VS_IMAGE_SCALE_DURATION));
        sequence.Join(_hollowCircle.GetComponent<CanvasGroup>().DOFade(0f, VS_IMAGE_SCALE_DURATION));

        if (!_mpGame.ShowRandomOpponentSelectAnimation)
        {
            // Moving the final opponent image to the first sibling makes it draw behind its
            // siblings for the slide-in path.
            _finalOpponentImageTransform.SetAsFirstSibling();
            // At 0.6 s both pictures slide in and tilt over 0.2 s, overshooting by the 100-unit
            // margin. At 0.8 s they return to their final position with zero rotation and an
            // OutBack ease, and shrink from 1.4x to 1x.
            sequence.InsertCallback(preDefinedOpponentDelay, () => {
                playerProfileImageRT.DOLocalMove(playerImageFinalPos + PROFILE_PIC_MOVE_MARGIN, PROFILE_PICS_MOVE_DURATION);
                playerProfileImageRT.DOLocalRotate(PLAYER_PROFILE_PIC_ROTATION, PROFILE_PICS_MOVE_DURATION);
                opponentProfileImageRT.DOLocalMove(oppImageFinalPos - PROFILE_PIC_MOVE_MARGIN, PROFILE_PICS_MOVE_DURATION);
                opponentProfileImageRT.DOLocalRotate(OPPONENT_PROFILE_PIC_ROTATION, PROFILE_PICS_MOVE_DURATION);
            });

            preDefinedOpponentDelay += PROFILE_PICS_MOVE_DURATION;
            sequence.InsertCallback(preDefinedOpponentDelay, () =>
            {
                playerProfileImageRT.DOLocalRotate(Vector3.zero, PROFILE_PICS_MOVE_DURATION).SetEase(Ease.OutBack);
                playerProfileImageRT.DOLocalMove(playerImageFinalPos, PROFILE_PICS_MOVE_DURATION);
                playerProfileImageRT.DOScale(Vector3.one, PROFILE_PICS_MOVE_DURATION);
                opponentProfileImageRT.DOLocalRotate(Vector3.zero, PROFILE_PICS_MOVE_DURATION).SetEase(Ease.OutBack);
                opponentProfileImageRT.DOLocalMove(oppImageFinalPos, PROFILE_PICS_MOVE_DURATION);
                opponentProfileImageRT.DOScale(Vector3.one, PROFILE_PICS_MOVE_DURATION);
            });
        }
        else 
        {
            _userProfileImage.gameObject.SetActive(false);
            _opponentProfileImage.gameObject.SetActive(false);

            // Random faces are assigned before the strip starts moving, and the opponent name
            // shows "Choosing Opponent" until the strip settles.
            AssignRandomOpponentImages();
            _opponentNameText.text = CHOOSING_OPPONENT_TEXT;
            _opponentNameText.margin = RANDOM_OPPONENT_SELECT_TEXT_BOX_MARGIN;

            sequence.InsertCallback(randomOpponentDelay, 
            () => 
            {
                _userProfileImage.gameObject.SetActive(true);
                _opponentProfileImage.gameObject.SetActive(true);
                // From 0.7 s to 1.6 s the strip scrolls to 2519. At 1.6 s the real first name
                // appears and the strip snaps back to 2413 over 0.03 s.
                _randomGuestImageContainerRT.DOAnchorPosY(IMAGE_CONTAINER_OFFSET_POS, IMAGE_CONTAINER_ANIM_TIME);
            });

            randomOpponentDelay += IMAGE_CONTAINER_ANIM_TIME;

            sequence.InsertCallback(randomOpponentDelay,
            () => 
            {
                _opponentNameText.margin = NORMAL_TEXT_BOX_MARGIN;
                _opponentNameText.text = Util.GetFirstName(_opponentProfileData.Name);
            });

            sequence.Insert(randomOpponentDelay, _randomGuestImageContainerRT.DOAnchorPosY(IMAGE_CONTAINER_FINAL_POS, IMAGE_CONTAINER_SETTLE_DURATION));
        }
        // The shine starts at 1.6 s in both paths, which matches the moment the random strip
        // stops.
        sequence.InsertCallback(SHINE_EFFECT_START_TIME, PlayShineEffectOnProfilePics);
        // 1.0 + 0.9 places the fade-out at 1.9 s. Only the name objects are deactivated there; the
        // tips, VS image and line fade over 0.2 s.
        delay += IMAGE_CONTAINER_ANIM_TIME;
        sequence.InsertCallback(delay, () =>
        {
            _tipsCanvasGroup.DOFade(0, PROFILE_PICS_FADE_DURATION);
            vsImageCG.DOFade(0, PROFILE_PICS_FADE_DURATION);
            _line1CG.DOFade(0, PROFILE_PICS_FADE_DURATION);
            _playerName.gameObject.SetActive(false);
            _opponentName.gameObject.SetActive(false);
            _particle.Clear();
        });

        delay += MASKED_IMAGES_MOVE_TIME;
        sequence.InsertCallback(delay,
        () => 
        {
            // At 2.0 s the two masks slide off screen over 0.6 s. Integer arithmetic applies here:
            // with a width of 1080, mask one moves to x 1620 and mask two to x -540, y 1620, in
            // world coordinates.
            _maskImage1.DOMove(new Vector3(x: ((3 * Screen.width) / 2), 0), OPPONENT_ANIMATION_DELAY);
            _maskImage2.DOMove(new Vector3(x: -(Screen.width / 2), (3 * Screen.width) / 2), OPPONENT_ANIMATION_DELAY);
        });

        delay += GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY;

        // The handoff is scheduled only if the gameboard screen is the top tweened screen when the
        // sequence is built. At 2.09 s this screen hides its own pictures and passes both
        // RectTransforms to GameboardTopHUD.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            sequence.InsertCallback(delay, () => 
            {
                _userProfileImage.gameObject.SetActive(false);
                _opponentProfileImage.gameObject.SetActive(false);
                GameboardTopHUD.RaiseOnPlayProfilePicAnimation(playerProfileImageRT, opponentProfileImageRT);
            });
        }

        // The 0.6 s interval goes after everything already in the sequence. This gives the mask
        // slides, which run outside the sequence, time to play before the coroutine resumes.
        sequence.AppendInterval(OPPONENT_ANIMATION_DELAY);
        yield return sequence.WaitForCompletion();
        // CheckHide runs only after the full sequence, including the appended interval, has
        // completed.
        CheckHide();
    }

    private void PlayShineEffectOnProfilePics() 
    {
        // Both shine effects sweep their effect factor from 0 to 1 over 0.9 s through setter
        // tweens, so they run independently of the main sequence.
        DOTween.To(x => _playerUIShiny.effectFactor = x, SHINE_EFFECT_START_VALUE, SHINE_EFFECT_END_VALUE, SHINE_EFFECT_DURATION);
        DOTween.To(x => _finalProfileUIShiny.effectFactor = x, SHINE_EFFECT_START_VALUE, SHINE_EFFECT_END_VALUE, SHINE_EFFECT_DURATION);
    }

    private void SetupProfilePicture() 
    {
        // Does nothing in the random-select path. Otherwise it reparents the final opponent image
        // into the opponent container and hides the container of opponent images. It reads
        // _mpGame, so it needs Initialize to have run first.
        if (!_mpGame.ShowRandomOpponentSelectAnimation) 
        {
            _finalOpponentImageRT.SetParent(_opponentImageContainer);
            _opponentImagesContainer.SetActive(false);
        }
    }
}
