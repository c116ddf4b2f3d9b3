/*
 * Runs the opening screen of the first-time tutorial. PostShow fetches the user's profile, puts
 * asset-bundle art on the two mask images, the background and the owl images, and then starts
 * PlayInfoSectionAnimation, which pops in an info box and an owl. In the automatic flow the same
 * DOTween sequence then fades them out, slides the two masks off screen and calls CheckHide. In
 * the next-button flow the sequence stops after the pop-in, and a click replaces it through
 * PlayImageSliceAnimation. Every replacement goes through the shared _introAnimationSequence
 * field. OutroAnimation stores a PlayerPrefs flag and raises a game-action-complete event.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using WellaLor;
using WELREREN;
using TMPro;
using Coffee.UIExtensions;
using ZallaVan;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class FtueGameStartScreen : PopupScreen
{
    /// <summary>
    /// Times in seconds. Some are tween durations and some are absolute insert positions in a
    /// sequence; RANDOM_OPPONENT_ANIMATION_DELAY (0.7) is used as an insert time, and
    /// OPPONENT_ANIMATION_DELAY (0.6) as both the mask slide duration and the trailing interval.
    /// </summary>
    private const float ANIMATION_DELAY = 0.4f;
    private const float OPPONENT_ANIMATION_DELAY = 0.6f;
    private const float RANDOM_OPPONENT_ANIMATION_DELAY = 0.7f;
    private const float PROFILE_PICS_MOVE_DURATION = 0.2f;
    private const float PROFILE_PICS_FADE_DURATION = 0.2f;
    private const float VS_IMAGE_SCALE_DURATION = 0.2f;
    private const float VS_IMAGE_SCALE = 1.5f;
    private const float SHINE_EFFECT_DURATION = 0.9f;
    private const float SHINE_EFFECT_START_VALUE = 0f;
    private const float SHINE_EFFECT_END_VALUE = 1f;

    private const float MASKED_IMAGES_MOVE_TIME = 0.1f;
    private const float GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY = 0.09f;
    private const float HOLLOW_CIRCLE_END_SCALE = 2.5f;
    private const float TIPS_SECTION_FADE_DURATION = 0.5f;
    /// <summary>
    /// These three are absolute positions in the PlayAnimation sequence, not offsets added to its
    /// running delay.
    /// </summary>
    private const float SHINE_EFFECT_START_TIME = 1.6f;
    private const float GLOW_START_TIME = 0.9f;
    private const float GLOW_MOVE_TIME = 1.1f;
    private const float INFO_FADE_DURATION = 0.25f;
    private const float INFO_SCALE_UP_DURATION = 0.25f;
    private const float INFO_SCALE_DOWN_DURATION = 0.2f;
    
    /// <summary>
    /// Overshoot offset: the player picture first goes 100 units right of its final spot and the
    /// opponent 100 units left, then both settle back.
    /// </summary>
    private static readonly Vector3 PROFILE_PIC_MOVE_MARGIN = new Vector3(100f, 0f);
    private static readonly Vector3 PLAYER_PROFILE_PIC_ROTATION = new Vector3(0f, 0f, -15f);
    private static readonly Vector3 OPPONENT_PROFILE_PIC_ROTATION = new Vector3(0f, 0f, 15f);
    /// <summary>
    /// The glows stretch to (3,1) at their midpoints, then shrink to (0.3,0.1) at their end points.
    /// </summary>
    private static readonly Vector3 GLOW_SCALE_MID = new Vector3(3f, 1f);
    private static readonly Vector3 GLOW_SCALE_FINAL = new Vector3(0.3f, 0.1f);
    private static readonly Vector3 PROFILE_PIC_INITIAL_SCALE = new Vector3(1.4f, 1.4f);
    private static readonly Vector3 VS_IMAGE_INITIAL_SCALE = new Vector3(4f, 4f);
    private static readonly Vector3 LINE_SCALE_FINAL_VALUE = new Vector3(2.3f, 10f);
    /// <summary>
    /// Pop-in overshoot: the info box goes to 1.1 and back to 1. The owl goes to 1.25 and settles
    /// at 1.17, so the owl's resting scale is not 1.
    /// </summary>
    private static readonly Vector3 INFO_SCALE_UP = new Vector3(1.1f, 1.1f, 1f);
    private static readonly Vector3 OWL_SCALE_UP = new Vector3(1.25f, 1.25f, 1f);
    private static readonly Vector3 OWL_SCALE_DOWN = new Vector3(1.17f, 1.17f, 1f);
    
    /// <summary>
    /// Absolute time in the intro sequence at which the info box and owl fade out in the automatic
    /// flow: 2.75 when OnBoardingOpts is 0, otherwise 1.75. The pop-in starts at 0.8 and lasts
    /// 0.45, so the box stays fully shown for about 1.5 s or 0.5 s.
    /// </summary>
    private static float InfoFadeStartDuration => Experiments.OnBoardingOpts == 0 ? 2.75f : 1.75f;

    /// <summary>
    /// 3 or 2 seconds, which is 0.25 after the matching fade start in both cases
    /// (INFO_FADE_DURATION). The masks therefore start moving just as the fade ends.
    /// </summary>
    private float ImageSliceAnimationStartDuration => Experiments.OnBoardingOpts == 0 ? 3f : 2f;
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage _userProfileImage;
    [SerializeField] private ProfileImage _opponentProfileImage;

    [SerializeField] private Transform _finalOpponentImageTransform;
    
    [SerializeField] private WELRERENImage _backgroundImageMask1;
    [SerializeField] private WELRERENImage _backgroundImageMask2;
    [SerializeField] private GameObject _profilePicturesSection;
    [SerializeField] private RectTransform _infoSection;
    [SerializeField] private Image _maskSprite1;
    [SerializeField] private Image _maskSprite2;
    [SerializeField] private WELRERENImage _owlSprite1;
    [SerializeField] private WELRERENImage _owlSprite2;
    [SerializeField] private GameObject infoSectionNextButton;
    [SerializeField] private PSTrueShadow _nextButtonTextTrueShadow;
    
    [Space]
    [Header("GAME START SCREEN ANIMATION REFERENCES")]
    [SerializeField] private WELRERENText _playerName;
    [SerializeField] private WELRERENText _opponentName;
    [SerializeField] private GameObject _vsImage;
    [SerializeField] private GameObject _hollowCircle;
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
    [SerializeField] private UIShiny _finalProfileUIShiny;
    [SerializeField] private CanvasGroup infoBoxCanvasGroup;
    [SerializeField] private RectTransform infoBoxRectTransform;
    [SerializeField] private CanvasGroup owlImageCanvasGroup;
    [SerializeField] private RectTransform owlImageRectTransform;
    [SerializeField] private RectTransform promptRectTransform;

    /// <summary>
    /// Filled in PostShow before InitProfilePictures reads it.
    /// </summary>
    private ProfileData _userProfileData;
    
    /// <summary>
    /// The one sequence driving this screen. PlayImageSliceAnimation replaces it and OnDestroy
    /// kills it.
    /// </summary>
    private Sequence _introAnimationSequence;

    /// <summary>
    /// Set in PostShow before the coroutine starts. PlayInfoSectionAnimation reads it to decide
    /// whether to schedule the automatic exit.
    /// </summary>
    private bool _showOnBoardingOptsNextButtonFlow;

    [SerializeField] private AssetBundleReference<Sprite> _bgImage;
    [SerializeField] private AssetBundleReference<Sprite> _maskArtBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _owlArtBundleReference;

    public override void PostShow()
    {
        base.PostShow();
        // Must run before InitProfilePictures, which passes this data to the user's profile image.
        _userProfileData = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId, false);
        SetupBackgroundImage();
        InitProfilePictures();
        // Resets the prompt to its anchor point on each show.
        promptRectTransform.anchoredPosition = Vector2.zero;

        // True only when an onboarding option is active (non-zero) and that option's FtuePrompt
        // entry has ftueIntro == 1. When OnBoardingOpts is 0, the short-circuit means FtuePrompt
        // is never indexed.
        _showOnBoardingOptsNextButtonFlow = Experiments.OnBoardingOpts != 0 &&
                                            RuntimeWrapper.FtuePrompt[Experiments.OnBoardingOpts].ftueIntro == 1;
        
        if (_showOnBoardingOptsNextButtonFlow)
        {
            // Enable Next Button
            infoSectionNextButton.SetActive(true);
        }
        
        // StartCoroutine runs the coroutine up to its first yield right away, so the flag above
        // must already be set.
        StartCoroutine(PlayInfoSectionAnimation());

        // "screen_" + 1 yields "screen_1".
        Track.TrackCounter("ftue", "step_1", "screen_" + 1, "view", "", "", "", "", "");
    }
    
    private void SetupBackgroundImage()
    {
        // setup mask art
        _maskSprite1.sprite = _maskArtBundleReference.GetAsset();
        // Both masks get the same sprite, so the two halves that later slide apart show matching
        // art.
        _maskSprite2.sprite = _maskArtBundleReference.GetAsset();
        
        // setup background art
        _backgroundImageMask1.sprite = _bgImage.GetAsset();
        _backgroundImageMask2.sprite = _bgImage.GetAsset();
    }

    /// <summary>
    /// The empty override stops the base back-button handling from running while this screen is up.
    /// </summary>
    public override void HardwareBackButtonPressed() { }
    
    /// <summary>
    /// Sets up the user's picture from the profile fetched in PostShow; the opponent image is not
    /// touched here.
    /// </summary>
    private void InitProfilePictures()
    {
        // setup user profile image
        _userProfileImage.Setup(_userProfileData, false, true);
        
        // setup owl art
        _owlSprite1.sprite = _owlArtBundleReference.GetAsset();
        _owlSprite2.sprite = _owlArtBundleReference.GetAsset();
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        base.OutroAnimation(outroCallback);
        
        // Saving the flag together with the Save call writes it to disk at once rather than at
        // application quit.
        PlayerPrefs.SetInt("FTUE_GAME_START_SCREEN", 1);
        PlayerPrefs.Save();
        
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }
    
    /// <summary>
    /// Deprecated not is use anymore
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        // Builds a versus-style intro. Both pictures start off screen at 1.4 scale, the VS image
        // pops in, the glows sweep, the pictures swing in with an overshoot and then shine, and
        // finally everything fades and the masks slide away. CheckHide runs after the sequence
        // completes.
        RectTransform playerProfileImageRT = _userProfileImage.GetComponent<RectTransform>();
        RectTransform opponentProfileImageRT = _opponentProfileImage.GetComponent<RectTransform>();

        Vector3 playerImageFinalPos = playerProfileImageRT.localPosition;
        Vector3 oppImageFinalPos = opponentProfileImageRT.localPosition;
        
        // Initial x is 2*finalX - Screen.width/2 - width, using integer division. For example,
        // with finalX -200, Screen.width 1080 and width 300, the offset is -1040 and the start x
        // is -1240. The opponent line uses the player's width too: with finalX 200 the offset is
        // 1180 and the start x is 1380.
        Vector3 playerImageInitialPos = playerImageFinalPos + new Vector3(playerImageFinalPos.x - Screen.width / 2 - playerProfileImageRT.rect.width, 0f);
        Vector3 oppImageInitialPos = oppImageFinalPos + new Vector3(Screen.width - oppImageFinalPos.x + playerProfileImageRT.rect.width, 0f);

        RectTransform vsImageRT = _vsImage.GetComponent<RectTransform>();
        
        CanvasGroup vsImageCG = _vsImage.GetComponent<CanvasGroup>();
        
        // Change position for player image.
        playerProfileImageRT.localPosition = playerImageInitialPos;

        // Change position for opponent image.
        opponentProfileImageRT.localPosition = oppImageInitialPos;

        playerProfileImageRT.localScale = PROFILE_PIC_INITIAL_SCALE;
        opponentProfileImageRT.localScale = PROFILE_PIC_INITIAL_SCALE;
        
        // Hide names and info section.
        _playerName.alpha = 0f;
        _opponentName.alpha = 0f;
        owlImageCanvasGroup.alpha = 0f;
        infoBoxCanvasGroup.alpha = 0f;
        infoBoxRectTransform.localScale = Vector3.zero;
        owlImageRectTransform.localScale = Vector3.zero;

        _vsImage.SetActive(false);
        _hollowCircle.SetActive(false);
        vsImageRT.localScale = VS_IMAGE_INITIAL_SCALE;
        // The running delay gives these insert times: 0.4 VS appears with a sound; 0.6 particles
        // play and VS scales up; 0.8 VS returns to 1 and the info pops in; 1.0 the hollow circle
        // expands and fades; 3.1 fade-out; 3.2 masks move; 3.29 top HUD handoff.
        Sequence sequence = DOTween.Sequence();
        float delay = ANIMATION_DELAY;
        
        float preDefinedOpponentDelay = OPPONENT_ANIMATION_DELAY;
        float randomOpponentDelay = RANDOM_OPPONENT_ANIMATION_DELAY;

        sequence.InsertCallback(delay, () =>
        {
            _vsImage.SetActive(true);
            SoundController.instance.PlayFtueGameStartSound1();
        });
        sequence.Insert(delay, vsImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION));
        delay += VS_IMAGE_SCALE_DURATION;
        sequence.InsertCallback(delay, () =>
        {
            _particle.Play();
            // The float overload scales uniformly to 1.5. This tween starts on its own rather than
            // inside the sequence.
            vsImageRT.DOScale(VS_IMAGE_SCALE, VS_IMAGE_SCALE_DURATION);
            _hollowCircle.SetActive(true);
        });
        sequence.InsertCallback(RANDOM_OPPONENT_ANIMATION_DELAY, () =>
        {
            _line1.SetActive(true);
            _line1RT.DOScale(LINE_SCALE_FINAL_VALUE, VS_IMAGE_SCALE_DURATION);
            _glow1.gameObject.SetActive(true);
            _glow2.gameObject.SetActive(true);
        });
        // Join starts each scale tween at the same time as the preceding Insert. Each glow reaches
        // its midpoint at 0.9, its end point at 1.1, and is hidden at 1.3. The new Vector3 drops z
        // to 0.
        sequence.Insert(GLOW_START_TIME,_glow1.DOMove(new Vector3(_glow1RTMid.position.x, _glow1RTMid.position.y), VS_IMAGE_SCALE_DURATION));
        sequence.Join(_glow1.DOScale(GLOW_SCALE_MID, VS_IMAGE_SCALE_DURATION));
        sequence.Insert(GLOW_MOVE_TIME,_glow1.DOMove(new Vector3(_glow1RTfinal.position.x, _glow1RTfinal.position.y), VS_IMAGE_SCALE_DURATION));
        sequence.Join(_glow1.DOScale(GLOW_SCALE_FINAL, VS_IMAGE_SCALE_DURATION));
        
        sequence.Insert(GLOW_START_TIME,_glow2.DOMove(new Vector3(_glow2RTMid.position.x, _glow2RTMid.position.y), VS_IMAGE_SCALE_DURATION));
        sequence.Join(_glow2.DOScale(GLOW_SCALE_MID, VS_IMAGE_SCALE_DURATION));
        sequence.Insert(GLOW_MOVE_TIME,_glow2.DOMove(new Vector3(_glow2RTfinal.position.x, _glow2RTfinal.position.y), VS_IMAGE_SCALE_DURATION));
        sequence.Join(_glow2.DOScale(GLOW_SCALE_FINAL, VS_IMAGE_SCALE_DURATION));
        sequence.InsertCallback(1.3f, () =>
        {
            _glow1.gameObject.SetActive(false);
            _glow2.gameObject.SetActive(false);
        });
        
        delay += VS_IMAGE_SCALE_DURATION;
        sequence.InsertCallback(delay, () =>
        {
            vsImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION);
            infoBoxCanvasGroup.DOFade(1, INFO_FADE_DURATION);
            owlImageCanvasGroup.DOFade(1, INFO_FADE_DURATION);
            infoBoxRectTransform.DOScale(INFO_SCALE_UP, INFO_SCALE_UP_DURATION);
            owlImageRectTransform.DOScale(OWL_SCALE_UP, INFO_SCALE_UP_DURATION);
            infoBoxRectTransform.DOScale(Vector3.one, INFO_SCALE_DOWN_DURATION).SetDelay(INFO_SCALE_UP_DURATION);
            owlImageRectTransform.DOScale(OWL_SCALE_DOWN, INFO_SCALE_DOWN_DURATION).SetDelay(INFO_SCALE_UP_DURATION);
            _playerName.DOFade(1, PROFILE_PICS_FADE_DURATION);
            _opponentName.DOFade(1, PROFILE_PICS_FADE_DURATION);
        }); 
        delay += VS_IMAGE_SCALE_DURATION;
        
        sequence.Insert(delay,_hollowCircle.GetComponent<RectTransform>().DOScale(HOLLOW_CIRCLE_END_SCALE, VS_IMAGE_SCALE_DURATION));
        sequence.Join(_hollowCircle.GetComponent<CanvasGroup>().DOFade(0, VS_IMAGE_SCALE_DURATION));

        // Moves the final opponent image to the front of its sibling list, so it draws beneath its
        // siblings.
        _finalOpponentImageTransform.SetAsFirstSibling();
        // Runs at 0.6 to move the pictures to their overshoot spots, then at 0.8 to rotate back
        // with OutBack and land at their final positions at scale 1.
        sequence.InsertCallback(preDefinedOpponentDelay, () =>
        {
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
            playerProfileImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION);
            
            opponentProfileImageRT.DOLocalRotate(Vector3.zero, PROFILE_PICS_MOVE_DURATION).SetEase(Ease.OutBack);
            opponentProfileImageRT.DOLocalMove(oppImageFinalPos, PROFILE_PICS_MOVE_DURATION);
            opponentProfileImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION);
        });

        // The shine starts at 1.6, once the pictures have settled at about 1.0.
        sequence.InsertCallback(SHINE_EFFECT_START_TIME, () =>
        {
            PlayShineEffectOnProfilePics();
            
        });

        delay += 2.1f;
        sequence.InsertCallback(delay, () =>
        {
            infoBoxCanvasGroup.DOFade(0, INFO_FADE_DURATION);
            owlImageCanvasGroup.DOFade(0, INFO_FADE_DURATION);
            vsImageCG.DOFade(0, PROFILE_PICS_FADE_DURATION);
            _line1CG.DOFade(0, PROFILE_PICS_FADE_DURATION);
            _playerName.gameObject.SetActive(false);
            _opponentName.gameObject.SetActive(false);
            _particle.Clear();
        });
        
        delay += MASKED_IMAGES_MOVE_TIME;
        sequence.InsertCallback(delay, () =>
        {
            // The 3 * Screen.width / 2 uses integer division. With a width of 1080, mask 1 goes to
            // world (1620, 0) and mask 2 to (-540, 1620), over 0.6 s.
            _maskImage1.DOMove(new Vector3(3 * Screen.width / 2, 0f), OPPONENT_ANIMATION_DELAY);
            _maskImage2.DOMove(new Vector3(-Screen.width / 2, 3 * Screen.width / 2), OPPONENT_ANIMATION_DELAY);
        });

        delay += GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY;
        // The top-screen check runs once while the sequence is built, not when the callback fires.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2)))
        {
            sequence.InsertCallback(delay, () =>
            {
                _userProfileImage.gameObject.SetActive(false);
                _opponentProfileImage.gameObject.SetActive(false);
                SoundController.instance.PlayFtueGameStartSound2();
                GameboardFtueTopHud.RaiseOnPlayProfilePicAnimation(playerProfileImageRT, opponentProfileImageRT);
            });
        }

        // The trailing 0.6 s lets the mask slide, started at 3.2 outside the sequence, finish
        // before completion.
        sequence.AppendInterval(OPPONENT_ANIMATION_DELAY);

        yield return sequence.WaitForCompletion();
        
        CheckHide();
    }

    private IEnumerator PlayInfoSectionAnimation()
    {
        _profilePicturesSection.SetActive(false);
        // Places the info section at a near-zero local offset before the pop-in.
        _infoSection.localPosition = new Vector3(0.5f, 0.5f,0f);

        // Zero alpha and scale make the pop-in below start from invisible.
        infoBoxCanvasGroup.alpha = 0f;
        owlImageCanvasGroup.alpha = 0f;
        infoBoxRectTransform.localScale = Vector3.zero;
        owlImageRectTransform.localScale = Vector3.zero;

        _introAnimationSequence = DOTween.Sequence();
        _introAnimationSequence.InsertCallback(RANDOM_OPPONENT_ANIMATION_DELAY, () =>
        {
            SoundController.instance.PlayFtueGameStartSound1();
        });
        // The sound plays at 0.7 and the pop-in at 0.8. Each item fades in over 0.25 while scaling
        // up, then scales down over 0.2 after a 0.25 delay.
        _introAnimationSequence.InsertCallback(0.8f, () =>
        {
            infoBoxCanvasGroup.DOFade(1, INFO_FADE_DURATION);
            owlImageCanvasGroup.DOFade(1, INFO_FADE_DURATION);
            infoBoxRectTransform.DOScale(INFO_SCALE_UP, INFO_SCALE_UP_DURATION);
            owlImageRectTransform.DOScale(OWL_SCALE_UP, INFO_SCALE_UP_DURATION);
            infoBoxRectTransform.DOScale(Vector3.one, INFO_SCALE_DOWN_DURATION).SetDelay(INFO_SCALE_UP_DURATION);
            owlImageRectTransform.DOScale(OWL_SCALE_DOWN, INFO_SCALE_DOWN_DURATION).SetDelay(INFO_SCALE_UP_DURATION).OnComplete(() =>
            {
                // The button text's shadow is enabled only after the owl settles, about 1.25 s
                // into the sequence.
                _nextButtonTextTrueShadow.enabled = true;
            });
        });

        // In the next-button flow nothing is scheduled after the pop-in, so the screen waits for
        // OnNextButtonClicked. With OnBoardingOpts 0 the fade runs at 2.75, the slide at 3.0, and
        // the sequence ends at 3.6 with CheckHide.
        if (!_showOnBoardingOptsNextButtonFlow)
        {
            _introAnimationSequence.InsertCallback(InfoFadeStartDuration, () =>
            {
                SoundController.instance.PlayFtueGameStartSound2();
                infoBoxCanvasGroup.DOFade(0, INFO_FADE_DURATION);
                owlImageCanvasGroup.DOFade(0, INFO_FADE_DURATION);
            });
            _introAnimationSequence.InsertCallback(ImageSliceAnimationStartDuration, () =>
            {
                _maskImage1.DOMove(new Vector3(3 * Screen.width / 2, 0f), OPPONENT_ANIMATION_DELAY);
                _maskImage2.DOMove(new Vector3(-Screen.width / 2, 3 * Screen.width / 2), OPPONENT_ANIMATION_DELAY);
            });
            
            _introAnimationSequence.AppendInterval(OPPONENT_ANIMATION_DELAY);
            
            _introAnimationSequence.OnComplete(() =>
            {
                CheckHide();
            });
        }

        // The coroutine only waits; all the work happens in the sequence callbacks.
        yield return _introAnimationSequence.WaitForCompletion();
    }

    private void PlayImageSliceAnimation()
    {
        // Killing the current sequence, possibly mid pop-in, stops its pending callbacks,
        // including any earlier CheckHide. Tweens already started by those callbacks run on their
        // own.
        _introAnimationSequence.Kill();

        // New timeline: fade and sound at 0, masks move at 0.25, CheckHide at 0.85. Each further
        // call restarts this timeline from zero.
        _introAnimationSequence = DOTween.Sequence();
        
        _introAnimationSequence.InsertCallback(0f, () =>
        {
            SoundController.instance.PlayFtueGameStartSound2();
            infoBoxCanvasGroup.DOFade(0, INFO_FADE_DURATION);
            owlImageCanvasGroup.DOFade(0, INFO_FADE_DURATION);
        });
        _introAnimationSequence.InsertCallback(INFO_FADE_DURATION, () =>
        {
            _maskImage1.DOMove(new Vector3(3 * Screen.width / 2, 0f), OPPONENT_ANIMATION_DELAY);
            _maskImage2.DOMove(new Vector3(-Screen.width / 2, 3 * Screen.width / 2), OPPONENT_ANIMATION_DELAY);
        });
        _introAnimationSequence.AppendInterval(OPPONENT_ANIMATION_DELAY);
        
        _introAnimationSequence.OnComplete(() =>
        {
            CheckHide();
        });
    }

    private void OnDestroy()
    {
        // Stops pending sequence callbacks from touching this screen's objects after it is
        // destroyed.
        _introAnimationSequence.Kill();
    }

    public void OnNextButtonClicked()
    {
        // Replaces whatever intro sequence is running with the exit timeline.
        PlayImageSliceAnimation();
        
        Track.TrackCounter("ftue", "step_1", "screen_" + 1, "next", "", "", "", "", "");
    }

    public void SkipInfoAnimation()
    {
        // On clicking Info section -> skip to the image slice animation
        if (Experiments.OnBoardingOpts != 0 && 
            RuntimeWrapper.FtuePrompt[Experiments.OnBoardingOpts].ftueIntro == 0)
        {
            PlayImageSliceAnimation();
        }

        // Runs on every tap, whether or not the animation was skipped.
        SendClickTracking();
    }

    private void SendClickTracking()
    {
        Track.TrackCounter("ftue", "step_1", "screen_" + 1, "click", "", "", "", "", "");
    }

    private void PlayShineEffectOnProfilePics()
    {
        // Each tween drives a shine factor from 0 to 1 over 0.9 s through the setters below,
        // independent of any sequence.
        DOTween.To(SetPlayerShineFactor, 0f, 1f, SHINE_EFFECT_DURATION);
        DOTween.To(SetFinalProfileShineFactor, 0f, 1f, SHINE_EFFECT_DURATION);
    }

    /// <summary>
    /// Setter callbacks used by the DOTween.To calls above.
    /// </summary>
    private void SetPlayerShineFactor(float x) => _playerUIShiny.effectFactor = x;

    private void SetFinalProfileShineFactor(float x) => _finalProfileUIShiny.effectFactor = x;
}
