/*
 * Plays the animated versus intro shown when a solo series game starts, then hides itself.
 * PostShow loads the current game and both profiles, fills in the level text and background art,
 * sets up the two profile images, and starts the PlayAnimation coroutine. It then marks the start
 * screen as viewed for the current player, saves and syncs the game, and sends a tracking counter.
 * PlayAnimation builds a single DOTween sequence on a fixed timeline, waits for it to finish, and
 * calls CheckHide. OutroAnimation raises the game-action-complete event once the base outro has
 * started.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Coffee.UIExtensions;
using ZallaVan;
using WellaLor;
using WELREREN;
using StateMachine;

public class SoloSeriesGameStartScreen : PopupScreen
{
    
    #region CONSTANT_FIELDS

    /// <summary>
    /// Timeline values are in seconds from the start of the sequence. Several of them also mark
    /// absolute start times: GLOW_START_TIME, GLOW_MOVE_TIME and SHINE_EFFECT_START_TIME.
    /// SHINE_EFFECT_DURATION is used both as the shine tween length and as a step that pushes later
    /// events back.
    /// </summary>
    private const float ANIMATION_DELAY                     = 0.4f;
    private const float OPPONENT_ANIMATION_DELAY            = 0.6f;
    private const float RANDOM_OPPONENT_ANIMATION_DELAY     = 0.7f;
    private const float PROFILE_PICS_MOVE_DURATION          = 0.2f;
    private const float PROFILE_PICS_FADE_DURATION          = 0.2f;
    private const float VS_IMAGE_SCALE_DURATION             = 0.2f;
    private const float VS_IMAGE_SCALE                      = 1.5f;
    private const float SHINE_EFFECT_DURATION               = 0.9f;
    private const float SHINE_EFFECT_START_VALUE            = 0f;
    private const float SHINE_EFFECT_END_VALUE              = 1f;
    private const float MASKED_IMAGES_MOVE_TIME             = 0.1f;
    private const float GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY = 0.09f;
    private const float HOLLOW_CIRCLE_END_SCALE             = 2.5f;
    private const float SHINE_EFFECT_START_TIME             = 1.6f;
    private const float GLOW_START_TIME                     = 0.9f;
    private const float GLOW_MOVE_TIME                      = 1.1f;

    /// <summary>
    /// The move margin is added to the player's final position and subtracted from the opponent's,
    /// so each picture briefly overshoots by 100 units before it settles.
    /// </summary>
    private static readonly Vector3 PROFILE_PIC_MOVE_MARGIN         = new Vector3(100f, 0f);
    private static readonly Vector3 PLAYER_PROFILE_PIC_ROTATION     = new Vector3(0, 0, -15);
    private static readonly Vector3 OPPONENT_PROFILE_PIC_ROTATION   = new Vector3(0, 0, 15);
    private static readonly Vector3 GLOW_SCALE_MID                  = new Vector3(3f, 1f);
    private static readonly Vector3 GLOW_SCALE_FINAL                = new Vector3(0.3f, 0.1f);
    /// <summary>
    /// Profile pictures start at 1.4 times their size and the VS image at 4 times its size; both
    /// shrink to Vector3.one during the intro.
    /// </summary>
    private static readonly Vector3 PROFILE_PIC_INITIAL_SCALE       = new Vector3(1.4f, 1.4f);
    private static readonly Vector3 VS_IMAGE_INITIAL_SCALE          = new Vector3(4f, 4f);
    private static readonly Vector3 LINE_SCALE_FINAL_VALUE          = new Vector3(2.3f, 10f);

    #endregion
    

    #region INSPECTOR_FIELDS
    
    [Space]
    
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage       _userProfileImage;
    [SerializeField] private ProfileImage       _opponentProfileImage;
    /// <summary>
    /// Moved to first sibling in PlayAnimation, so it is drawn behind its sibling UI elements.
    /// </summary>
    [SerializeField] private Transform          _finalOpponentImageTransform;
    [SerializeField] private Image              _maskSprite1;
    [SerializeField] private Image              _maskSprite2;
    /// <summary>
    /// The level text is placed at the start marker, slides on X to the mid marker as it fades in,
    /// and slides to the end marker as it fades out.
    /// </summary>
    [SerializeField] private RectTransform      _levelTextAnimStartPos;
    [SerializeField] private RectTransform      _levelTextAnimMidPos;
    [SerializeField] private RectTransform      _levelTextAnimEndPos;
    [SerializeField] private WELRERENText           _levelText;
    [SerializeField] private RectTransform      _levelTextRectTransform;

    [Space]
    
    [Header("GAME START SCREEN ANIMATION REFERENCES")]
    [SerializeField] private WELRERENText           _playerName;
    [SerializeField] private WELRERENText           _opponentName;
    [SerializeField] private GameObject         _vsImage;
    [SerializeField] private GameObject         _hollowCircle;
    [SerializeField] private ParticleSystem     _particle;
    [SerializeField] private RectTransform      _maskImage1;
    [SerializeField] private RectTransform      _maskImage2;
    [SerializeField] private GameObject         _line1;
    [SerializeField] private RectTransform      _line1RT;
    [SerializeField] private CanvasGroup        _line1CG;
    [SerializeField] private UIShiny            _playerUIShiny;
    /// <summary>
    /// Each glow tweens in world space first to its Mid marker and then to its final marker,
    /// scaling to GLOW_SCALE_MID and then GLOW_SCALE_FINAL.
    /// </summary>
    [SerializeField] private RectTransform      _glow1;
    [SerializeField] private RectTransform      _glow1RTfinal;
    [SerializeField] private RectTransform      _glow1RTMid;
    [SerializeField] private RectTransform      _glow2;
    [SerializeField] private RectTransform      _glow2RTfinal;
    [SerializeField] private RectTransform      _glow2RTMid;
    [SerializeField] private UIShiny            _finalProfileUIShiny;

    #endregion
    

    #region PRIVATE_FIELDS
    
    private ProfileData         _userProfileData;
    private MultiPlayerGame     _mpGame;
    private ProfileData         _opponentProfileData;

    /// <summary>
    /// Supplies the sprite for both mask images in SetupBackgroundImage.
    /// </summary>
    [SerializeField] private AssetBundleReference<Sprite>   _maskArtBundleReference;
    
    #endregion
    

    #region UNITY_CALLBACKS
    
    public override void PostShow()
    {
        base.PostShow();
        
        // _mpGame, the current game, is used by everything that follows.
        _mpGame                 = StateMachineManager.Instance.CurrentlyPlayedGame;
        _userProfileData        = ProfileManager.profileManager.GetProfile(Game.GameInstance.RefId, false);
        _opponentProfileData    = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId());
        
        SetupLevelText();
        SetupBackgroundImage();
        InitProfilePictures();
        
        StartCoroutine(PlayAnimation());

        // The flag is set before SaveAndSyncGame so that the saved and synced game already
        // contains it.
        _mpGame.CurrentPlayer.IsGameStartScreenViewed = true;
        
        _mpGame.SaveAndSyncGame();

        // The level reported here is the same active level shown in the level text.
        Track.TrackCounter("game",
            _mpGame.GetGameIdForTracking(),
            "game_screen_view", "", SoloSeriesManager.instance.GetActiveGameLevel().ToString(), "",
            _mpGame.GetOpponentRefIdForTracking());
    }

    private void SetupLevelText()
    {
        StringBuilder levelString = new StringBuilder();
        
        levelString.Append("LEVEL ");
        levelString.Append(SoloSeriesManager.instance.GetActiveGameLevel());

        _levelText.text = levelString.ToString();
    }

    /// <summary>
    /// Both mask images get the same sprite from the one bundle reference.
    /// </summary>
    private void SetupBackgroundImage()
    {
        _maskSprite1.sprite = _maskArtBundleReference.GetAsset();
        _maskSprite2.sprite = _maskArtBundleReference.GetAsset();
    }

    /// <summary>
    /// Empty override, so the hardware back button does nothing while this screen is up.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        //Dont Allow Hardware Back Button To Close This Screen
    }

    private void InitProfilePictures()
    {
        _userProfileImage.Setup(_userProfileData);
        // The opponent is set up with two extra false flags, unlike the player.
        _opponentProfileImage.Setup(_opponentProfileData, false, false);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        base.OutroAnimation(outroCallback);
        // Raised after base.OutroAnimation has been called with the callback.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
    }

    #endregion


    #region PRIVATE_METHODS
    
    /// <summary>
    /// Takes each picture's editor-placed local position as its resting point, moves it off screen,
    /// and resets names, level text, VS image and hollow circle to hidden. It then schedules every
    /// step on one sequence and waits for completion before CheckHide. Tweens started inside
    /// callbacks are separate tweens, so the wait does not cover them.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        RectTransform playerProfileImageRT      = _userProfileImage.GetComponent<RectTransform>();
        RectTransform opponentProfileImageRT    = _opponentProfileImage.GetComponent<RectTransform>();
        
        Vector3 playerImageFinalPos = playerProfileImageRT.localPosition;   //This position is supposed to be fixed
        Vector3 oppImageFinalPos    = opponentProfileImageRT.localPosition; //This position is supposed to be fixed

        //Calculating position of profile pictures when they will be at their initial state, off the sides of the screen.
        Vector3 playerImageInitialPos = playerImageFinalPos + new Vector3(playerImageFinalPos.x - Screen.width / 2 - playerProfileImageRT.rect.width, 0f);
        // With Screen.width 1080, a final x of 300 and a rect width of 200, the offset is 1080 -
        // 300 + 200 = 980, giving a start x of 1280. The player mirror with a final x of -300 gets
        // -300 - 540 - 200 = -1040, giving a start x of -1340.
        Vector3 oppImageInitialPos    = oppImageFinalPos    + new Vector3(Screen.width - oppImageFinalPos.x + playerProfileImageRT.rect.width, 0f);
        
        RectTransform vsImageRT     = _vsImage.GetComponent<RectTransform>();
        CanvasGroup vsImageCG       = _vsImage.GetComponent<CanvasGroup>();
        
        //Initial values before starting the animation
        playerProfileImageRT.localPosition          = playerImageInitialPos;
        opponentProfileImageRT.localPosition        = oppImageInitialPos;
        playerProfileImageRT.localScale             = PROFILE_PIC_INITIAL_SCALE;
        opponentProfileImageRT.localScale           = PROFILE_PIC_INITIAL_SCALE;
        _playerName.alpha                           = 0f;
        _opponentName.alpha                         = 0f;
        _levelText.alpha                            = 0f;
        _levelTextRectTransform.position            = _levelTextAnimStartPos.position;
        _vsImage.SetActive(false);
        _hollowCircle.SetActive(false);
        
        vsImageRT.localScale = VS_IMAGE_INITIAL_SCALE;
        
        Sequence sequence       = DOTween.Sequence();

        // Three timers run in parallel. delay follows the VS and hollow-circle chain from 0.4 s,
        // preDefinedOpponentDelay follows the profile pictures from 0.6 s, and some steps use
        // absolute constants.
        float delay = ANIMATION_DELAY;
        float preDefinedOpponentDelay   = OPPONENT_ANIMATION_DELAY;
        float randomOpponentDelay       = RANDOM_OPPONENT_ANIMATION_DELAY;

        //Setting up tweens
        //For some reason if we use DOTween.Sequence.Insert after a callback was inserted on any time on the timeline
        //previous to the insert for that tween and we're trying to insert the tween with the same time as previously
        //the insert for the tween is not happening. Bug in DOTween? Not sure.
        sequence.InsertCallback(delay, () =>
        {
            _vsImage.SetActive(true);
            SoundController.instance.PlayGameStartScreenSound();

        });
        
        // At 0.4 s the VS image shrinks from scale 4 to 1 over 0.2 s.
        sequence.Insert(delay,
            vsImageRT.DOScale(Vector3.one, VS_IMAGE_SCALE_DURATION));
        
        delay += VS_IMAGE_SCALE_DURATION;
        
        // At 0.6 s the VS image pops to 1.5, particles start and the hollow circle appears.
        sequence.InsertCallback(delay, () =>
        {
            _particle.Play();
            vsImageRT.DOScale(VS_IMAGE_SCALE, VS_IMAGE_SCALE_DURATION);
            _hollowCircle.SetActive(true);
        });

        // At 0.7 s the line scales up and both glows are shown.
        sequence.InsertCallback(RANDOM_OPPONENT_ANIMATION_DELAY, () => 
        {
            _line1.SetActive(true);
            _line1RT.DOScale(LINE_SCALE_FINAL_VALUE, 0.2f);
            _glow1.gameObject.SetActive(true);
            _glow2.gameObject.SetActive(true);
        });
        
        sequence.Insert(GLOW_START_TIME,
            _glow1.DOMove(new Vector3(_glow1RTMid.position.x, _glow1RTMid.position.y), 0.2f));
        sequence.Join(
            _glow1.DOScale(GLOW_SCALE_MID, 0.2f));
        
        sequence.Insert(GLOW_MOVE_TIME,
            _glow1.DOMove(new Vector3(_glow1RTfinal.position.x, _glow1RTfinal.position.y), 0.2f));
        sequence.Join(
            _glow1.DOScale(GLOW_SCALE_FINAL, 0.2f));
            
        sequence.Insert(GLOW_START_TIME,
            _glow2.DOMove(new Vector3(_glow2RTMid.position.x, _glow2RTMid.position.y), 0.2f));
        sequence.Join(
            _glow2.DOScale(GLOW_SCALE_MID, 0.2f));
        
        sequence.Insert(GLOW_MOVE_TIME,
            _glow2.DOMove(new Vector3(_glow2RTfinal.position.x, _glow2RTfinal.position.y), 0.2f));
        sequence.Join(
            _glow2.DOScale(GLOW_SCALE_FINAL, 0.2f));
        
        // At 1.3 s, when the 1.1 s glow tweens end, both glows are hidden.
        sequence.InsertCallback(1.3f, () =>
        {
            _glow1.gameObject.SetActive(false);
            _glow2.gameObject.SetActive(false);
        });
        
        delay += 0.2f;
        
        // At 0.8 s the VS image returns to scale 1 and both names fade in.
        sequence.InsertCallback(delay, () =>
        {
            vsImageRT.DOScale(Vector3.one, 0.2f);
            _playerName.DOFade(1, 0.2f);
            _opponentName.DOFade(1, 0.2f);
        });
        
        delay += 0.2f;
        
        // At 1.0 s the hollow circle expands to 2.5 while fading out over 0.2 s.
        sequence.Insert(delay, _hollowCircle.GetComponent<RectTransform>().DOScale(HOLLOW_CIRCLE_END_SCALE, 0.2f));
        sequence.Join(_hollowCircle.GetComponent<CanvasGroup>().DOFade(0, 0.2f));
        
        _finalOpponentImageTransform.SetAsFirstSibling();
        
        // At 0.6 s the pictures rush in to 100 units past their final spots while tilting by -15
        // and 15 degrees.
        sequence.InsertCallback(preDefinedOpponentDelay, () =>
        {
            playerProfileImageRT.DOLocalMove(playerImageFinalPos + PROFILE_PIC_MOVE_MARGIN, 0.2f);
            playerProfileImageRT.DOLocalRotate(PLAYER_PROFILE_PIC_ROTATION, 0.2f);
            
            opponentProfileImageRT.DOLocalMove(oppImageFinalPos - PROFILE_PIC_MOVE_MARGIN, 0.2f);
            opponentProfileImageRT.DOLocalRotate(OPPONENT_PROFILE_PIC_ROTATION, 0.2f);
        });
        
        preDefinedOpponentDelay += PROFILE_PICS_MOVE_DURATION;
        
        // At 0.8 s the pictures settle on their resting positions with an OutBack ease on the
        // rotation back to zero. At the same time they shrink to scale 1 and the level text slides
        // to its mid marker as it fades in.
        sequence.InsertCallback(preDefinedOpponentDelay, () =>
        {
            playerProfileImageRT.DOLocalRotate(Vector3.zero, PROFILE_PICS_MOVE_DURATION).SetEase(Ease.OutBack);
            playerProfileImageRT.DOLocalMove(playerImageFinalPos, PROFILE_PICS_MOVE_DURATION);
            playerProfileImageRT.DOScale(Vector3.one, PROFILE_PICS_MOVE_DURATION);

            opponentProfileImageRT.DOLocalRotate(Vector3.zero, PROFILE_PICS_MOVE_DURATION).SetEase(Ease.OutBack);
            opponentProfileImageRT.DOLocalMove(oppImageFinalPos, PROFILE_PICS_MOVE_DURATION);
            opponentProfileImageRT.DOScale(Vector3.one, PROFILE_PICS_MOVE_DURATION);
            
            _levelTextRectTransform.DOMoveX(_levelTextAnimMidPos.position.x, 0.2f).SetEase(Ease.OutCubic);
            _levelText.DOFade(1, 0.2f);
        });
        
        // At 1.6 s the shine sweeps across both profile images.
        sequence.InsertCallback(SHINE_EFFECT_START_TIME, () =>
        {
            PlayShineEffectOnProfilePics();
        });
        
        delay += SHINE_EFFECT_DURATION;
        
        // At 1.0 + 0.9 = 1.9 s the level text leaves, the VS image and line fade, the names are
        // hidden and the particles are cleared.
        sequence.InsertCallback(delay, () =>
        {
            _levelTextRectTransform.DOMoveX(_levelTextAnimEndPos.position.x, 
                PROFILE_PICS_MOVE_DURATION);
            _levelText.DOFade(0, 0.2f);
            vsImageCG.DOFade(0f, 0.2f);
            _line1CG.DOFade(0f, 0.2f);
            _playerName.gameObject.SetActive(false);
            _opponentName.gameObject.SetActive(false);
            _particle.Clear();
            
        });
        
        delay += MASKED_IMAGES_MOVE_TIME;
        
        // At 2.0 s the mask images slide out over 0.6 s. With Screen.width 1080, mask 1 goes to
        // world (1620, 0) and mask 2 to (-540, 1620).
        sequence.InsertCallback(delay, () =>
        {
            _maskImage1.DOMove(new Vector3(3 * Screen.width / 2, 0f), OPPONENT_ANIMATION_DELAY);
            _maskImage2.DOMove(new Vector3(-Screen.width / 2, 3 * Screen.width / 2), OPPONENT_ANIMATION_DELAY);
        });
        
        //Dirty way to handle this but trying to reuse the profile pic container of the gameboard
        //and so we need to check if the gameboard profile pic container is present and then
        //hide these profile pics and hand the animation over to it
        delay += GAMEBOARDTOPHUD_ANIM_IMAGE_START_DELAY;
        
        // The gameboard check runs once while the sequence is being built, not when the 2.09 s
        // callback fires. The hand-off is scheduled only if the gameboard is the top tweened
        // screen at that point.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            sequence.InsertCallback(delay, () =>
            {
                _userProfileImage.gameObject.SetActive(false);
                _opponentProfileImage.gameObject.SetActive(false);
                // Passes both profile RectTransforms to the top HUD handler right after the local
                // images are hidden.
                GameboardTopHUD.RaiseOnPlayProfilePicAnimation(playerProfileImageRT, opponentProfileImageRT);
            });
        }
        
        // Pads the end of the sequence by the same 0.6 s the mask slide lasts before the coroutine
        // resumes.
        sequence.AppendInterval(OPPONENT_ANIMATION_DELAY);

        yield return sequence.WaitForCompletion();

        // Runs only after the sequence has completed, which includes the padding interval.
        CheckHide();
    }
    
    /// <summary>
    /// Tweens effectFactor from 0 to 1 over 0.9 s on both shiny components at once, as two tweens
    /// that are not part of the sequence.
    /// </summary>
    private void PlayShineEffectOnProfilePics()
    {
        DOTween.To(x => _playerUIShiny.effectFactor = x, SHINE_EFFECT_START_VALUE, 
            SHINE_EFFECT_END_VALUE, SHINE_EFFECT_DURATION);
        DOTween.To(x => _finalProfileUIShiny.effectFactor = x, SHINE_EFFECT_START_VALUE, 
            SHINE_EFFECT_END_VALUE, SHINE_EFFECT_DURATION);
    }

    #endregion
}
