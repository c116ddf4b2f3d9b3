/*
 * Shows the Daily Bingo Hunt start popup and then opens the gameboard. PostShow reads the
 * streak-broken flag, sets up the tips and rope, records that the start screen was shown (saved
 * locally and synced to the server) and picks a title variant. It then plays one of two DOTween
 * intro sequences: a plain one, or a streak-break one that slides a copy of the rope content in
 * place of the original. The static playStreakBreakAnimation chooses between them and is reset in
 * OnDisable. Each sequence ends with a 2 second pause, and its OnKill callback opens
 * DbhGameboardScreen.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DailyBingoHuntGameStartScreen : PopupScreen
{
    [SerializeField] private CanvasGroup background;
    [SerializeField] private CanvasGroup titleSection;
    [SerializeField] private RectTransform titleRectTransform;    
    [SerializeField] private CanvasGroup topStem;
    [SerializeField] private CanvasGroup owlObject;    
    [SerializeField] private CanvasGroup bottomStem;
    [SerializeField] private CanvasGroup quickTipsSection;

    [SerializeField] private DBHGameStartOwlAnimation _owlAnimation;
    [SerializeField] private DBHGameStartQuickTips _quickTips;
    [SerializeField] private DbhProgressRope _dbhProgressRope;
    
    [SerializeField] private RectTransform _dbhRopeRT;
    [SerializeField] private RectTransform _dbhRopePatchRT;
    [SerializeField] private RectTransform _dbhLevelContainerRT;
    
    [SerializeField] private RectTransform _blurrImageRT_1;
    [SerializeField] private Animator _blurrImageAnimator;
    [SerializeField] private GameObject _title;
    [SerializeField] private GameObject _titleV2;
    [SerializeField] private Transform _leavesTransform;
    
    [SerializeField] private PSTrueShadow _dbhText1Shadow;
    [SerializeField] private PSTrueShadow _dbhText2Shadow;
    
    /// <summary>
    /// Absolute insert times, in seconds from the start of the intro sequence, not delays between
    /// steps.
    /// </summary>
    private const float INTRO_SEQUENCE_POSITION_1 = 0.05f;
    private const float INTRO_SEQUENCE_POSITION_2 = 0.30f;
    private const float INTRO_SEQUENCE_POSITION_3 = 0.45f;    
    private const float INTRO_SEQUENCE_POSITION_4 = 0.6f;
    private const float INTRO_SEQUENCE_POSITION_5 = 0.85f;
    private const float INTRO_SEQUENCE_POSITION_6 = 0.95f;
    
    private const float DURATION_BG_FADE = 0.1f;
    private const float DURATION_TITLE_SECTION = 0.25f;
    private const float DURATION_TITLE_SECTION_POST_SCALE = 0.100f;
    private const float DURATION_TITLE_TEXT_POST_SCALE = 0.15f;
    private const float DURATION_TOP_STEM_FADE = 0.15f;
    private const float DURATION_BOTTOM_STEM_FADE = 0.25f;
    private const float DURATION_OWL_OBJECT = 0.1f;
    private const float DURATION_QUICK_TIPS_FADE = 0.15f;
    
    /// <summary>
    /// Intermediate scales used before both the title section and the title text settle back to
    /// Vector3.one.
    /// </summary>
    private readonly Vector3 TITLE_SECTION_PRE_SCALE = new Vector3(1, 0.8f, 1);
    private readonly Vector3 TITLE_TEXT_PRE_SCALE = new Vector3(1.2f, 1.2f, 1);

    /// <summary>
    /// Horizontal distance the rope, rope patch and level container start shifted right before
    /// sliding back into place.
    /// </summary>
    private const float ROPE_OFFSET = 50;

    /// <summary>
    /// Static, so other code can request the streak-break intro before this screen is shown. It is
    /// cleared in OnDisable, so each request covers one showing.
    /// </summary>
    public static bool playStreakBreakAnimation = false;
    private bool isStreakBroken = false;

    /// <summary>
    /// Empty override, so this popup does not react to the hardware back button.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    public override void PostShow()
    {
        base.PostShow();

        // Read before the flag is cleared at the end of PostShow; reading it after that call would
        // always give false.
        isStreakBroken = DbhDataManager.instance.DbhData.IsStreakBroken;
        
        _quickTips.SetupTipsSection();
        _dbhProgressRope.SetupLevelIndicators(true,true,false,false);
        
        UpdateGameStartShown();   
        
        SetUpTitleSection();

        if (playStreakBreakAnimation)
        {
            PlayIntroAnimationWithStreakBreak(() => ShowDbhGameboard());
        }
        else
        {
            PlayIntroAnimation(() => ShowDbhGameboard());
        }
        
        // Tracked as "next_game" when a GameboardScreen is the top tweened screen, otherwise as
        // "main".
        var screenType = "main";
        
        if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
            screenType = "next_game";

        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "start", "dbh", screenType, "single_player", "", "", "");
        // Cleared only after the intro has been chosen and tracking has been sent, so this showing
        // still sees the broken streak.
        DbhDataManager.instance.DbhData.SetStreakBroken(false);
    }

    private void SetUpTitleSection()
    {
        // A PopupUi value of 0 shows the original title; any other value shows the V2 title.
        if (Experiments.PopupUi == 0) 
        {
            _title.SetActive(true);
            _titleV2.SetActive(false);
        }
        else
        {
            _title.SetActive(false);
            _titleV2.SetActive(true);
        }

        // Moves the leaves to the first sibling so Unity UI draws them behind the other children
        // of the same parent.
        _leavesTransform.SetAsFirstSibling();
    }

    /// <summary>
    /// Sets GameStartShown, asks for the data manager's content to be saved, then syncs the game
    /// with the server.
    /// </summary>
    private void UpdateGameStartShown()
    {
        DbhDataManager.instance.DbhSpGame.GameStartShown = true;
        PSGameUtil.RequestSaveContent(DbhDataManager.instance, true);
        DbhDataManager.instance.DbhSpGame.SyncToServer(Constants.ActionController.updateDailyBingoHuntGame, true);
    }

    private void PlayIntroAnimation(System.Action Oncomplete)
    {
        // Every section starts fully transparent, and the sequence fades each one in at its own
        // insert time.
        background.alpha = 0;   
        titleSection.alpha = 0;
        topStem.alpha = 0;
        owlObject.alpha = 0;
        bottomStem.alpha = 0;
        quickTipsSection.alpha = 0;            
        
        RectTransformTool.SetLeft(_dbhRopePatchRT, -ROPE_OFFSET);   
        RectTransformTool.SetLeft(_dbhRopeRT, -ROPE_OFFSET);   

        // The current positions are taken as the tween targets before the elements are shifted.
        // For example, a rope at x = 10 starts at x = 60 and slides back to 10 between 0.6 s and
        // 0.85 s.
        var ropePatchPreviousAnchoredPosition = _dbhRopePatchRT.anchoredPosition;
        var ropePrevAnchoredPosition = _dbhRopeRT.anchoredPosition;
        var levelContainerPrevAnchoredPosition = _dbhLevelContainerRT.anchoredPosition;
        
        _dbhRopeRT.anchoredPosition = new Vector2(ropePrevAnchoredPosition.x + ROPE_OFFSET, ropePrevAnchoredPosition.y);   
        _dbhRopePatchRT.anchoredPosition = new Vector2(ropePatchPreviousAnchoredPosition.x + ROPE_OFFSET, ropePatchPreviousAnchoredPosition.y);   
        _dbhLevelContainerRT.anchoredPosition = new Vector2(levelContainerPrevAnchoredPosition.x + ROPE_OFFSET, levelContainerPrevAnchoredPosition.y);

        _dbhProgressRope.SetupIndicatorsForAnimation();

        var titleSectionRt = titleSection.GetComponent<RectTransform>();
        // The title section grows from zero to (1, 0.8, 1) between 0.05 s and 0.30 s, then to full
        // size by 0.40 s. The title text overshoots to 1.2 and returns to 1 with OutBack by 0.45
        // s.
        titleSectionRt.localScale = Vector3.zero;
        var owlObjectRt = owlObject.GetComponent<RectTransform>();
        var owlObjectPreviousAnchoredPosition = owlObjectRt.anchoredPosition;
        // The owl starts 100 units above its resting spot and slides down while it fades in,
        // between 0.95 s and 1.05 s.
        owlObjectRt.anchoredPosition = new Vector2(owlObjectPreviousAnchoredPosition.x, owlObjectPreviousAnchoredPosition.y + 100);
        
        var sequence = DOTween.Sequence();
        sequence.OnStart(() => SoundController.instance.PlayDbhIntroSound());
        sequence.Insert(0, background.DOFade(1, DURATION_BG_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleSection.DOFade(1, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleSectionRt.DOScale(TITLE_SECTION_PRE_SCALE, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleRectTransform.DOScale(TITLE_TEXT_PRE_SCALE, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_2, titleSectionRt.DOScale(Vector3.one, DURATION_TITLE_SECTION_POST_SCALE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_2, titleRectTransform.DOScale(Vector3.one, DURATION_TITLE_TEXT_POST_SCALE).SetEase(Ease.OutBack));
        sequence.Insert(INTRO_SEQUENCE_POSITION_3, topStem.DOFade(1, DURATION_TOP_STEM_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, bottomStem.DOFade(1, DURATION_BOTTOM_STEM_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhRopeRT.DOAnchorPos(ropePrevAnchoredPosition, DURATION_BOTTOM_STEM_FADE));   
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhRopePatchRT.DOAnchorPos(ropePatchPreviousAnchoredPosition, DURATION_BOTTOM_STEM_FADE));   
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhLevelContainerRT.DOAnchorPos(levelContainerPrevAnchoredPosition, DURATION_BOTTOM_STEM_FADE));
        sequence.InsertCallback(INTRO_SEQUENCE_POSITION_4, _dbhProgressRope.PlayIndicatorFadeInAnimation);
        sequence.Insert(INTRO_SEQUENCE_POSITION_5, quickTipsSection.DOFade(1, DURATION_QUICK_TIPS_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_6, owlObjectRt.DOAnchorPos(owlObjectPreviousAnchoredPosition, DURATION_OWL_OBJECT));
        // The owl's movement state is triggered from the fade tween's own OnComplete, so it starts
        // only once the owl is fully visible.
        sequence.Insert(INTRO_SEQUENCE_POSITION_6, owlObject.DOFade(1, DURATION_OWL_OBJECT).OnComplete(() =>
        {
            _owlAnimation.TriggerMovementState();
        }));
        // 1.05 s is where the owl fade ends (0.95 + 0.1), so the text shadows turn on after
        // everything else has appeared.
        sequence.InsertCallback(1.05f, () =>
        {
            _dbhText1Shadow.enabled = true;
            _dbhText2Shadow.enabled = true;
        });

        // The pause extends the sequence past its last callback. With DOTween's default auto-kill,
        // OnKill then runs once the sequence finishes and opens the gameboard.
        sequence.AppendInterval(2);
        sequence.OnKill(() => Oncomplete());
    }
    
    private void PlayIntroAnimationWithStreakBreak(System.Action Oncomplete) 
    {
        // Takes the frame-day entry at the current checkpoint, or 0 when the checkpoint index is
        // negative. Only the value 1 selects the leftward layout further down.
        var streakBreakFrameIndex = DbhDataManager.instance.DbhData.CurrentCheckPointIndex >= 0 ? RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[DbhDataManager.instance.DbhData.CurrentCheckPointIndex] : 0;
        
        background.alpha = 0;   
        titleSection.alpha = 0;
        topStem.alpha = 0;
        owlObject.alpha = 0;
        bottomStem.alpha = 0;
        quickTipsSection.alpha = 0;            
        
        RectTransformTool.SetLeft(_dbhRopePatchRT, -ROPE_OFFSET);   
        RectTransformTool.SetLeft(_dbhRopeRT, -ROPE_OFFSET);   

        var ropePatchPreviousAnchoredPosition = _dbhRopePatchRT.anchoredPosition;
        var ropePrevAnchoredPosition = _dbhRopeRT.anchoredPosition;
        var levelContainerPrevAnchoredPosition = _dbhLevelContainerRT.anchoredPosition;
        
        _dbhRopeRT.anchoredPosition = new Vector2(ropePrevAnchoredPosition.x + ROPE_OFFSET, ropePrevAnchoredPosition.y);   
        _dbhRopePatchRT.anchoredPosition = new Vector2(ropePatchPreviousAnchoredPosition.x + ROPE_OFFSET, ropePatchPreviousAnchoredPosition.y);   
        _dbhLevelContainerRT.anchoredPosition = new Vector2(levelContainerPrevAnchoredPosition.x + ROPE_OFFSET, levelContainerPrevAnchoredPosition.y);

        // Unlike the plain intro, the original levels are faded out at setup and are faded back in
        // at 1.4 s instead of using the indicator fade-in animation.
        _dbhProgressRope.FadeOutOriginalLevels();
        
        // Two copies of the rope content are made. The first is slid out and the second is slid
        // in, so the rope looks as if it jumps to a new frame.
        var ropeContent = _dbhProgressRope.CreateRopeContentCopy();
        var ropeContentDuplicate = _dbhProgressRope.CreateRopeContentCopyV2();

        // Positions are world-space x values built from rect widths. With a width of 400, the
        // duplicate starts at x = -200 when the frame index is 1, and at x = 600 otherwise.
        if (streakBreakFrameIndex == 1)
            ropeContentDuplicate.position = new Vector3(ropeContent.rect.width / 2 * -1, ropeContent.position.y, 0);
        else
            ropeContentDuplicate.position = new Vector3((ropeContent.rect.width + ropeContent.rect.width / 2), ropeContent.position.y, 0);

        var titleSectionRt = titleSection.GetComponent<RectTransform>();
        titleSectionRt.localScale = Vector3.zero;
        var owlObjectRt = owlObject.GetComponent<RectTransform>();
        var owlObjectPreviousAnchoredPosition = owlObjectRt.anchoredPosition;
        owlObjectRt.anchoredPosition = new Vector2(owlObjectPreviousAnchoredPosition.x, owlObjectPreviousAnchoredPosition.y + 100);
        
        var sequence = DOTween.Sequence();
        sequence.OnStart(() => SoundController.instance.PlayDbhIntroSound());
        sequence.Insert(0, background.DOFade(1, DURATION_BG_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleSection.DOFade(1, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleSectionRt.DOScale(TITLE_SECTION_PRE_SCALE, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_1, titleRectTransform.DOScale(TITLE_TEXT_PRE_SCALE, DURATION_TITLE_SECTION));
        sequence.Insert(INTRO_SEQUENCE_POSITION_2, titleSectionRt.DOScale(Vector3.one, DURATION_TITLE_SECTION_POST_SCALE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_2, titleRectTransform.DOScale(Vector3.one, DURATION_TITLE_TEXT_POST_SCALE).SetEase(Ease.OutBack));
        sequence.Insert(INTRO_SEQUENCE_POSITION_3, topStem.DOFade(1, DURATION_TOP_STEM_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, bottomStem.DOFade(1, DURATION_BOTTOM_STEM_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhRopeRT.DOAnchorPos(ropePrevAnchoredPosition, DURATION_BOTTOM_STEM_FADE));   
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhRopePatchRT.DOAnchorPos(ropePatchPreviousAnchoredPosition, DURATION_BOTTOM_STEM_FADE));   
        sequence.Insert(INTRO_SEQUENCE_POSITION_4, _dbhLevelContainerRT.DOAnchorPos(levelContainerPrevAnchoredPosition, DURATION_BOTTOM_STEM_FADE));       
        sequence.Insert(INTRO_SEQUENCE_POSITION_5, quickTipsSection.DOFade(1, DURATION_QUICK_TIPS_FADE));
        sequence.Insert(INTRO_SEQUENCE_POSITION_6, owlObjectRt.DOAnchorPos(owlObjectPreviousAnchoredPosition, DURATION_OWL_OBJECT));
        sequence.Insert(INTRO_SEQUENCE_POSITION_6, owlObject.DOFade(1, DURATION_OWL_OBJECT).OnComplete(() =>
        {
            _owlAnimation.TriggerMovementState();
        }));
        
        // At 1.0 s, just before the rope slide starts, levels up to the current progress are faded
        // out.
        sequence.InsertCallback(1f, () => {
            _dbhProgressRope.FadeOutLevelsTillCurrentProgress(true);
        });

        if (streakBreakFrameIndex == 1)
        {
            // Both copies move over 0.2 s from 1.2 s. With a width of 400, the original moves 400
            // to the right and the duplicate lands at x = 200.
            sequence.Insert(1.2f, ropeContent.DOMoveX(ropeContent.position.x + ropeContentDuplicate.rect.width, 0.2f));
            sequence.Insert(1.2f, ropeContentDuplicate.DOMoveX(ropeContentDuplicate.rect.width / 2, 0.2f));
        }
        else
        {
            // The target is computed from ropeContent.position.x when the sequence is built, not
            // when the tween runs. With the original at x = 0 and a width of 400, the duplicate
            // slides to 400 while the original goes to -680.
            sequence.Insert(1.2f, ropeContent.DOMoveX(-680, 0.2f));
            sequence.Insert(1.2f, ropeContentDuplicate.DOMoveX((ropeContent.position.x - ropeContentDuplicate.rect.width) * -1, 0.2f));

        }
        
        // The blur image is moved to the last sibling so it draws on top of the sliding rope, and
        // it is shown from 1.2 s to 1.5 s.
        sequence.InsertCallback(1.2f, () => {
            _blurrImageRT_1.SetAsLastSibling();
            _blurrImageRT_1.gameObject.SetActive(true);
            _blurrImageAnimator.enabled = true;
        });
        sequence.InsertCallback(1.5f, () => {
            _blurrImageAnimator.enabled = false;
            _blurrImageRT_1.gameObject.SetActive(false);
        });
        // Runs at 1.4 s, when the 0.2 s slide ends, swapping the duplicate levels back to the
        // original ones. DOTween runs callbacks by their insert time, not by the order they are
        // added.
        sequence.InsertCallback(1.4f, () => {
            _dbhProgressRope.FadeInOriginalLevels();
        });
        sequence.InsertCallback(1.4f, () => {
            _dbhProgressRope.FadeOutDuplicateLevels();
        });
        sequence.InsertCallback(1.6f, () =>
        {
            _dbhText1Shadow.enabled = true;
            _dbhText2Shadow.enabled = true;
        });
        // The last callback sits at 1.6 s, so this sequence ends about 2 seconds after that.
        sequence.AppendInterval(2);
        sequence.OnKill(() => Oncomplete());
    }
    
    /// <summary>
    /// Passes the current single-player game as the only screen argument.
    /// </summary>
    public void ShowDbhGameboard ()
    {
        PSScreenManager.ShowScreen<DbhGameboardScreen>(new object[] {DbhDataManager.instance.DbhSpGame});
    }

    /// <summary>
    /// Clears the request so the next showing uses the plain intro unless the flag is set again.
    /// </summary>
    private void OnDisable()
    {
        playStreakBreakAnimation = false;
    }
}
