/*
 * Gameboard popup for word-of-the-day progress, showing a letter rack, a two-step instruction
 * panel, the definition and a countdown. PostShow runs InitUI, which sets up each section from
 * WotdDataManager.instance.WotdData.WotdProgressStatus. Swipes broadcast by
 * WotdInstructionSectionScroll reach OnScroll, which switches the instruction text between step 1
 * and step 2. When the word is collected but not yet played, a timed sequence marks step 1
 * complete, moves to step 2, hides the sections, raises OnWotdCollected and spotlights the board.
 * Static flags and events are shared with other screens, and handlers stay subscribed from Awake
 * until OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using WELREREN;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class WotdGameboardPopup : BaseNavigationalPopup
{
    /// <summary>
    /// Baseline height. SetupPopupHeight compares the actual height against it to decide whether to
    /// enlarge the step section.
    /// </summary>
    private const float DEFAULT_POPUP_HEIGHT = 775f;
    private const float MAX_PERCENT_POPUP_HEIGHT_INCREASE = 40f;
    private const float MIN_DEFINITION_SECTION_HEIGHT = 210f;
    private const string IN_PROGRESS_TEXT = "Play WOTD tiles to earn the word";
    private const string STEP_COMPLETED_TEXT = "Completed";
    private const string PLAY_WOTD_LETTERS_TEXT = "Use WOTD to reveal meaning";
    /// <summary>
    /// IntroAnimation scales the header relative to its current scale: it starts at 0.8×, grows to
    /// 1.1×, then returns to 1×.
    /// </summary>
    private const float HEADER_SCALE_FINAL = 1.1f;
    private const float HEADER_SCALE_START = 0.8f;
    private const float FADE_MIN = 0f;
    private const float FADE_MAX = 1f;
    
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private RectTransform _popupRt;
    [SerializeField]
    private RectTransform _stepRt;
    [SerializeField]
    private RectTransform _topSectionRt;
    [SerializeField]
    private RectTransform _timerSectionRt;
    [SerializeField]
    private WELRERENText _timerLabelText;
    [SerializeField]
    private WELRERENText _timerText;
    [SerializeField]
    private WELRERENText _defintionText;
    [SerializeField]
    private WotdLetterRackSlot[] _wotdLetterRackSlots;
    [SerializeField]
    private WELRERENText _stepCounterText;
    [SerializeField]
    private WELRERENText _stepStatusText;
    [SerializeField]
    private RectTransform _definitionSectionRt;
    [SerializeField]
    private LayoutElement _definitionSectionLayoutElement;
    [SerializeField]
    private ContentSizeFitter _definitionSectionContentSizeFitter;
    [SerializeField]
    private VerticalLayoutGroup _definitionSectionVerticalLayoutGroup;
    [SerializeField]
    private RectTransform _spotlightRectTransform;
    [SerializeField]
    private WELRERENGradient _stepsSectionBgUIGradient;
    [SerializeField]
    private Outline _stepsSectionBgOutline;
    [SerializeField]
    private GameObject _playText;
    
    [Space]
    [Header("UIGRADIENT REFERENCES")]
    [SerializeField]
    private UIGradientColor _instructionSectionNormalBgUIGradientColor;
    [SerializeField]
    private UIGradientColor _instructionSectionCompletedBgUIGradientColor;
    
    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField]
    private CanvasGroup _headerCanvasGroup;

    private DictionaryWord _wotd;
    private WotdInstructionSectionScrollPosition _scrollPosition;
    /// <summary>
    /// Green outline marks a completed step 1. White is tweened back afterwards.
    /// </summary>
    private static readonly Color32 GREEN_OUTLINE_COLOR = new Color32(107, 211, 99, 255);
    private static readonly Color32 WHITE_OUTLINE_COLOR = new Color32(255, 255, 255, 255);
    /// <summary>
    /// One-shot override. CheckPopupRequirements consumes it by resetting it to false and returns
    /// true.
    /// </summary>
    public static bool ForceShowPopup = false;

    /// <summary>
    /// Set from the second argument of onWordSelected. Because it is static, its value outlives
    /// this popup instance.
    /// </summary>
    public static bool _wordPlayedOnGrid { get; private set; }
    
    /// <summary>
    /// OnWotdCollected fires 3 s into the step-1 animation. OnPopupClosed fires whenever the popup
    /// is disabled.
    /// </summary>
    public static Action OnWotdCollected;
    public static Action OnPopupClosed;
    public static void RaiseOnWotdCollected()
    {
        OnWotdCollected?.Invoke();
    }

    public static void RaiseOnPopupClosed()
    {
        OnPopupClosed?.Invoke();
    }
    
    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so OnScroll also runs while the popup is
        // inactive.
        WotdInstructionSectionScroll.OnStepSectionScrolled += OnScroll;
        BaseGameboardScreen.onWordSelected += OnWordSelected;
    }
    

    public static bool CheckPopupRequirements()
    {
        if (ForceShowPopup)
        {
            ForceShowPopup = false;
            return true;
        }
        
        // With no associated game, both checks below fail and the popup is not shown.
        var mpGame = StateMachineManager.Instance.MainGameBoard.AssociatedGame;
        
       
        // Both branches require a running game before round 5 and differ only in status, Collected
        // or Played. A Collected word in round 3 shows the popup, while round 5 or InProgress does
        // not unless forced.
        if (mpGame != null && !mpGame.GameOver && WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected
            && mpGame.RoundNo < 5)
        {
            return true;
        }
      
       
        if (mpGame != null && !mpGame.GameOver && WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Played
            && mpGame.RoundNo < 5)
        {
            return true;
        }

        return false;
    }

    public override void PostShow()
    {
        base.PostShow();
        InitUI();
    }

    private void InitUI()
    {
        // Order matters. SetupInstructionSection may write "Step 2/2", but the closing
        // OnScroll(true) overwrites it with the step-1 view. For Collected, that view reads "Step
        // 1/2, Completed" until the animation moves to step 2.
        _scrollPosition = WotdInstructionSectionScrollPosition.Step1;
        
        CheckAndFillLetterTileArea();
        SetupPopupHeight();
        SetupInstructionSection();
        SetupDefinitionSection();
        SetupTimerText();
        StartCoroutine(RebuildLayouts());
        CheckAndPlayAnimation();
        OnScroll(true);
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        var sequence = DOTween.Sequence();
        var currScale = _headerCanvasGroup.transform.localScale;
        // Snaps the header to 0.8× and transparent at time 0. Over 0.25 s it scales to 1.1× and
        // fades in, and over the next 0.25 s it settles back. For a unit scale this runs 0.8 → 1.1
        // → 1.0.
        sequence.InsertCallback(0, () =>
        {
            _headerCanvasGroup.transform.localScale = currScale * HEADER_SCALE_START;
            _headerCanvasGroup.alpha = FADE_MIN;
        });
        sequence.Insert(0, _headerCanvasGroup.transform.DOScale(currScale * HEADER_SCALE_FINAL, 0.25f));
        sequence.Insert(0, _headerCanvasGroup.DOFade(FADE_MAX, 0.25f));
        sequence.Insert(0.25f, _headerCanvasGroup.transform.DOScale(currScale, 0.25f));
    }

    private void SetupPopupHeight()
    {
        // The height follows the board only when the top screen is a GameboardScreen; otherwise
        // the prefab height stays.
        GameboardScreen screen = PSScreenManager.GetTopMostTweenedScreen() as GameboardScreen;
        if (screen != null)
        {
            float gameboardScreenHeight = screen.GetWotdPopupHeight();
            // Uses the height the board reports, minus 43 units.
            _popupRt.sizeDelta = new Vector2(_popupRt.sizeDelta.x, gameboardScreenHeight - 43f);
        }

        if (_popupRt.sizeDelta.y > DEFAULT_POPUP_HEIGHT)
        {
            // Example: a height of 900 gives (900−775)/775×100 ≈ 16.1 %, above 10, so the step
            // section becomes 1.4× taller. A height of 840 gives about 8.4 % and leaves it
            // unchanged.
            float percentDiff = (_popupRt.sizeDelta.y - DEFAULT_POPUP_HEIGHT) / DEFAULT_POPUP_HEIGHT * 100;
            if (percentDiff > 10f)
            {
                float subSectionHeight = _stepRt.sizeDelta.y * 1.4f;
                _stepRt.sizeDelta = new Vector2(_stepRt.sizeDelta.x, subSectionHeight);
            }
        }
    }

    private void CheckAndFillLetterTileArea()
    {
        var WotdLetters = WotdDataManager.instance.WotdData.LetterToTileStatusMap;
        // Activates one rack slot per map entry, so the slot array needs at least as many slots as
        // the word has letters. Slots beyond that keep their prefab state.
        for (int i = 0; i < WotdLetters.Count; i++)
        {
            var item = WotdLetters[i];
            _wotdLetterRackSlots[i].gameObject.SetActive(true);
            _wotdLetterRackSlots[i].Init(item.Key, item.Value);
        }
    }

    private void SetupInstructionSection()
    {
        // For Played status this leaves the step texts as they were.
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.InProgress)
        {
            _stepCounterText.text = "Step 1/2";
            _stepStatusText.text = IN_PROGRESS_TEXT;
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _stepCounterText.text = "Step 2/2";
            _stepStatusText.text = PLAY_WOTD_LETTERS_TEXT;
        }
    }

    private void SetupDefinitionSection()
    {
        // While the word is unplayed, the definition section is taken out of the layout and parked
        // at a fixed anchored position. Once the word is Played, it rejoins the vertical layout
        // and sizes to its content.
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.InProgress
            || WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _definitionSectionLayoutElement.enabled = true;
            _definitionSectionLayoutElement.ignoreLayout = true;
            _definitionSectionContentSizeFitter.enabled = false;
            _definitionSectionVerticalLayoutGroup.enabled = false;
            _definitionSectionRt.anchoredPosition = new Vector2(500f + 40f, -180f);
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Played)
        {
            _definitionSectionLayoutElement.ignoreLayout = false;
            _definitionSectionLayoutElement.enabled = false;
            _definitionSectionContentSizeFitter.enabled = true;
            _definitionSectionVerticalLayoutGroup.enabled = true;
        }
        
        // Reads the first example without a length check, so Examples must hold at least one entry
        // here.
        _defintionText.text = WotdDataManager.instance.WotdData.Wotd.Examples[0].Defintion;
    }

    private void SetupTimerText()
    {
        var timeSpan = WotdDataManager.instance.GetWotdRemainingTime();
        StringBuilder stringBuilder = new StringBuilder();
        // Any non-negative span takes the first branch. For example, 2 h 5 m 30 s shows "2h 5m"
        // and 45 s shows "0h 0m". Hours is the hour component only, so 26 h shows "2h". A negative
        // span has no positive component and yields an empty string.
        if (timeSpan.Hours >= 0 && timeSpan.Minutes >= 0)
        {
            stringBuilder.Append(timeSpan.Hours);
            stringBuilder.Append("h");
            stringBuilder.Append(" ");
            stringBuilder.Append(timeSpan.Minutes);
            stringBuilder.Append("m");
        }
        else if(timeSpan.Minutes > 0)
        {
            stringBuilder.Append(timeSpan.Minutes);
            stringBuilder.Append("m");
        }
        else if(timeSpan.Seconds > 0)
        {
            stringBuilder.Append(timeSpan.Seconds);
            stringBuilder.Append("s");
        }

        _timerText.text = stringBuilder.ToString();
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Played)
        {
            _timerLabelText.text = "Next WOTD in";
        }
        else
        {
            _timerLabelText.text = "Ends in";
        }
    }

    /// <summary>
    /// Waiting until the end of the frame lets the text and layout-component changes made in InitUI
    /// take effect before each section is rebuilt to its new size.
    /// </summary>
    private IEnumerator RebuildLayouts()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_topSectionRt);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_timerSectionRt);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_definitionSectionRt);
    }
    
    private void CheckAndPlayAnimation()
    {
        // The step-1 animation plays when the word was collected today but not played on the grid.
        // The step-2 branch needs IsStep1AnimComplete, which only a previous step-1 run sets.
        if (WotdDataManager.instance.WotdData.IsWotdCollectedForToday && !WotdDataManager.instance.WotdData.IsWotdPlayedOnGrid)
        {
            PlayStep1CompleteAnimation();
        }
        else if (WotdDataManager.instance.WotdData.IsWotdPlayedOnGrid && WotdDataManager.instance.WotdData.IsStep1AnimComplete)
        {
            PlayStep2CompleteAnimation();
        }
    }

    /// <summary>
    /// Called on swipes and also directly by InitUI and the step-1 sequence. A rightward or
    /// positive swipe shows step 1; anything else shows step 2.
    /// </summary>
    public void OnScroll(bool isPositiveDirectionScroll)
    {
        if (isPositiveDirectionScroll)
        {
            ShowStep1UI();
        }
        else
        {
            ShowStep2UI();
        }
    }
    
    private void ShowStep1UI()
    {
        // Other statuses keep the current texts but still record Step1 as the position.
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.InProgress)
        {
            _stepCounterText.text = "Step 1/2";
            _stepStatusText.text = IN_PROGRESS_TEXT;
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _stepCounterText.text = "Step 1/2";
            _stepStatusText.text = STEP_COMPLETED_TEXT;
        }
        
        _scrollPosition = WotdInstructionSectionScrollPosition.Step1;
    }
    
    private void ShowStep2UI()
    {
        if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Collected)
        {
            _stepCounterText.text = "Step 2/2";
            _stepStatusText.text = PLAY_WOTD_LETTERS_TEXT;
        }
        else if (WotdDataManager.instance.WotdData.WotdProgressStatus == WotdProgressStatus.Played)
        {
            _stepCounterText.text = "Step 2/2";
            _stepStatusText.text = STEP_COMPLETED_TEXT;
        }
        
        _scrollPosition = WotdInstructionSectionScrollPosition.Step2;
    }
    
    /// <summary>
    /// Timeline: at 0 s the completed gradient and green outline appear. At 1.5 s the colours tween
    /// back over 0.5 s, and at 2 s the panel switches to step 2. At 3 s the step and definition
    /// sections hide, the play text shows, OnWotdCollected is raised and the spotlight is
    /// positioned.
    /// </summary>
    private void PlayStep1CompleteAnimation()
    {
        var sequence = DOTween.Sequence();
        sequence.InsertCallback(0, () =>
        {
            _stepsSectionBgUIGradient.color1 = _instructionSectionCompletedBgUIGradientColor.colorTop;
            _stepsSectionBgUIGradient.color2 = _instructionSectionCompletedBgUIGradientColor.colorBottom;
            _stepsSectionBgOutline.effectColor = GREEN_OUTLINE_COLOR;
        });
        sequence.InsertCallback(1f, () =>
        {
            Debug.LogError("Play Confetti animation");
        });
        sequence.InsertCallback(1.5f, () =>
        {
            _stepsSectionBgUIGradient.DOColor(_instructionSectionNormalBgUIGradientColor.colorTop,
                _instructionSectionNormalBgUIGradientColor.colorBottom, 0.5f);
            _stepsSectionBgOutline.DOColor(WHITE_OUTLINE_COLOR,0.5f);
        });
        sequence.InsertCallback(2, () =>
        {
            OnScroll(false);
        });
        sequence.InsertCallback(3, () =>
        {
            _stepRt.gameObject.SetActive(false);
            _definitionSectionRt.gameObject.SetActive(false);
            _playText.SetActive(true);
            RaiseOnWotdCollected();
            StartCoroutine(PositionSpotlight());
        });
        
        // Set as soon as the sequence is built, not when it ends, so it stays true even if the
        // popup closes before the 3 s mark.
        WotdDataManager.instance.WotdData.IsStep1AnimComplete = true;
    }

    private IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();
        // The result is used without a null check, so the top tweened screen must be a
        // GameboardScreen when this frame ends.
        GameboardScreen screen = PSScreenManager.GetTopMostTweenedScreen() as GameboardScreen;
        var roundIndicatorPosition = screen.GetGameboardPosition();
        _spotlightRectTransform.position = roundIndicatorPosition;
        _spotlightRectTransform.gameObject.SetActive(true);
    }

    private void PlayStep2CompleteAnimation()
    {
        // Records only the flag; no visual change is made.
        WotdDataManager.instance.WotdData.IsStep2AnimComplete = true;
    }
    
    public void OkayButtonClicked()
    {
        HardwareBackButtonPressed();
    }

    private void OnWordSelected(params object[] args)
    {
        // Only two-argument events are used, and the second must be a bool or the cast throws.
        if (args.Length == 2)
        {
            _wordPlayedOnGrid = (bool)args[1];
        }
    }
    
    private void OnDisable()
    {
        // Runs on every deactivation, including just before destruction, so listeners hear
        // OnPopupClosed each time the popup is hidden.
        RaiseOnPopupClosed();
    }

    private void OnDestroy()
    {
        WotdInstructionSectionScroll.OnStepSectionScrolled -= OnScroll;
        BaseGameboardScreen.onWordSelected -= OnWordSelected;
    }
}
