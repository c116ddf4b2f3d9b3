/*
 * Shows one row's score as a slot that can be in one of several looks: an opponent's read-only
 * slot, a green slot that scales in, a played slot, a highlighted slot or a cleared slot. Once a
 * slot is enabled, callers can start a delayed looping pulse and register a hand icon that appears
 * later and replaces the pulse. Playing the word, disabling, resetting or any gameboard scroll
 * stops both. The scroll subscription is added in Awake and removed in OnDestroy.
 * RotateScoreButtonAnimation adds a flip, a rays burst and a HUD score update onto a sequence the
 * caller owns, and undoes its changes when that sequence is killed.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;
using WELREREN;
using TMPro;

public class ScoreSlot : MonoBehaviour
{
    /// <summary>
    /// Resting scale that StopPulseTween restores. RotateScoreButtonAnimation writes the same
    /// numbers as literals, so changing one without the others leaves the slot a different size
    /// after a rotation than after a pulse.
    /// </summary>
    private readonly Vector3 ORIGINAL_SCALE = new Vector3(0.6640625f, 0.6640625f, 1);
    /// <summary>
    /// Target of the pulse loop, which yoyos between the slot's current scale and this one, each
    /// leg taking TIME_FOR_SCALE_ANIM.
    /// </summary>
    private readonly Vector3 SIZE_FOR_SCALE_ANIM = new Vector3(0.7f, 0.7f, 1f);
    private readonly float TIME_FOR_SCALE_ANIM = 0.3f;
    private readonly float DELAY_BEFORE_PULSE_TWEEN = 2f;

    [SerializeField] private WELRERENText enableScoreText;
    [SerializeField] private WELRERENText disableScoreText;
    [SerializeField] private Button scoreButton;
    [SerializeField] private WELRERENGradient backgroundWELRERENGradient;
    [SerializeField] private Outline _outline;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private WELRERENImage circularFocus;
    [SerializeField] private AnimationCurve scoreSlotEnableAnimCurve;

    private const float SCORE_BUTTON_RAYS_Y_OFFSET = 90f;

    private int _rowIndex;
    private Tween pulseTween;
    private bool isOpponentScoreSlot = false;
    private GameObject pulsingHand;
    /// <summary>
    /// Wait before the pulse starts, chosen by total turn count in three tiers: below 10, 10 to 19,
    /// and 20 or more. For example, at turn 15 it reads buttonDelayMove10Above.
    /// </summary>
    private float SlotPulseDelay
    {
        get
        {
            if (Game.GameInstance.TotalTurnCount < 10)
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayTillMove10;
            else if (Game.GameInstance.TotalTurnCount < 20)
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove10Above;
            else
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove20Above;
        }
    }
    /// <summary>
    /// Wait before the hand icon appears. Each tier adds the hand delay to that tier's slot-pulse
    /// delay, so if both coroutines start together the hand shows up the hand delay after the pulse
    /// begins. At turn count 0 the fixed 4 s is used, and it is checked before the below-10 tier.
    /// </summary>
    private float HandIconPulseDelay
    {
        get
        {
            if(Game.GameInstance.TotalTurnCount == 0)
                return TIME_TO_SHOW_HAND_PULSE_ANIMATION;
            else if (Game.GameInstance.TotalTurnCount < 10)
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayTillMove10 + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayTillMove10;
            else if(Game.GameInstance.TotalTurnCount < 20)
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayMove10Above + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove10Above;
            else
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayMove20Above + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove20Above;
        }
    }

    /// <summary>
    /// Each handle stays non-null after its coroutine finishes and is cleared only by the matching
    /// Stop method. This is what stops Show/Register from starting a second timer.
    /// </summary>
    private Coroutine _pulseTweenCoroutine, _handPulseTweenCoroutine;
    private ScoreButtonRays scoreButtonRays;
    private Button button;
    private int _scoreSlotRow;

    /// <summary>
    /// Every read calls the asset loader again. SetupScoreButtonRays reads it once per rotation.
    /// </summary>
    private GameObject ScoreButtonRays
    {
        get
        {
            GameObject prefab = null;
            prefab = (GameObject)WordOnAssetLoader.LoadAsset(prefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                "ScoreButtonRays", "gameboardcommon", false);
            return prefab;
        }
    }

    /// <summary>
    /// Scale-in timing for EnableScoreSlot. The delay is multiplied by the row index, so row 4
    /// starts 4 × 0.025 = 0.1 s after row 0, which gives a cascade down the column.
    /// </summary>
    private float ENABLED_BUTTON_SCALE_DURATION = 0.3f;
    private float ENABLED_BUTTON_SCALE_DELAY = 0.025f;

    private const float TIME_TO_SHOW_HAND_PULSE_ANIMATION = 4f;

    #region MONOBEHAVIOUR_METHODS

    void Awake()
    {
        // The event is static, so the OnDestroy removal is needed to stop scroll events from
        // reaching a destroyed slot.
        BaseGameboardScreen.onGameboardScrolled += OnGameboardScrolled;
    }

    void OnDestroy()
    {
        BaseGameboardScreen.onGameboardScrolled -= OnGameboardScrolled;
    }
    #endregion

    /// <summary>
    /// A null or empty score counts as a miss: there is no text, the button is hidden and the
    /// outline is shown. Otherwise the disabled-text label shows the score on a grey gradient. The
    /// slot is non-interactable in both cases.
    /// </summary>
    public void InitOpponent(string score)
    {
        bool hasMissed = string.IsNullOrEmpty(score);

        enableScoreText.gameObject.SetActive(false);
        disableScoreText.gameObject.SetActive(true);
        disableScoreText.text = hasMissed ? string.Empty : score;
        scoreButton.gameObject.SetActive(!hasMissed);
        _outline.enabled = hasMissed;
        if (!hasMissed)
        {
            backgroundWELRERENGradient.color1 = new Color32(223, 223, 223, 255);
            backgroundWELRERENGradient.color2 = new Color32(212, 212, 212, 255);
        }
        scoreButton.interactable = false;
    }

    /// <summary>
    /// Stores the row index that PlayWord later reports, switches to the green enabled look and
    /// grows the button from zero scale. In DOTween, OnKill also runs on normal completion, so the
    /// scale ends at exactly one even if the tween is killed early.
    /// </summary>
    public void EnableScoreSlot(int score, int rowIndex)
    {
        _rowIndex = rowIndex;
        enableScoreText.gameObject.SetActive(true);
        enableScoreText.text = score.ToString();
        disableScoreText.gameObject.SetActive(false);
        scoreButton.gameObject.SetActive(true);
        scoreButton.transform.localScale = Vector3.zero;
        backgroundWELRERENGradient.color1 = new Color32(2, 153, 81, 255);
        backgroundWELRERENGradient.color2 = new Color32(50, 212, 122, 255);
        scoreButton.transform.DOScale(Vector3.one, ENABLED_BUTTON_SCALE_DURATION).SetDelay(ENABLED_BUTTON_SCALE_DELAY * rowIndex).
            OnKill(()=>
            {
                scoreButton.transform.localScale = Vector3.one;
            }).SetEase(scoreSlotEnableAnimCurve).WaitForCompletion();

        _outline.enabled = false;
    }

    public void DisableScoreSlot(string score)
    {
        // Both prompts are stopped first so a pending coroutine can't bring back a pulse or hand
        // on a slot that has already been played.
        StopPulseTween();
        StopHandPulseAnimation();
        scoreButton.gameObject.SetActive(true);
        backgroundWELRERENGradient.color1 = new Color32(207, 212, 255, 255);
        backgroundWELRERENGradient.color2 = new Color32(219, 223, 255, 255);
        enableScoreText.gameObject.SetActive(false);
        disableScoreText.text = score;
        disableScoreText.gameObject.SetActive(true);
        scoreButton.interactable = false;
        _outline.enabled = false;
    }

    /// <summary>
    /// Calling this again while a handle exists does nothing, including after the pulse is already
    /// running.
    /// </summary>
    public void ShowPulseTween()
    {
        if(_pulseTweenCoroutine == null)
        {
            _pulseTweenCoroutine = StartCoroutine(StartPulseTween());
        }
    }


    private IEnumerator StartPulseTween()
    {
        // After the tiered delay the loop runs forever (-1 loops) until StopPulseTween kills it.
        // The tracking counter fires once each time a pulse actually starts.
        yield return new WaitForSeconds(SlotPulseDelay);

        pulseTween = transform.DOScale(SIZE_FOR_SCALE_ANIM, TIME_FOR_SCALE_ANIM).SetLoops(-1, LoopType.Yoyo);

        Track.TrackCounter("gratification", StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo.ToString(), "score_prompt", "", "", Game.GameInstance.TotalTurnCount.ToString(), "", "");
    }

    private void StopPulseTween()
    {
        if (_pulseTweenCoroutine != null)
        {
            StopCoroutine(_pulseTweenCoroutine);
            _pulseTweenCoroutine = null;
        }

        // The OnKill callback is attached just before Kill so the scale snaps back to
        // ORIGINAL_SCALE rather than staying wherever the yoyo stopped.
        if (pulseTween != null && (pulseTween.IsActive() || pulseTween.IsPlaying()))
        {
            
            pulseTween.OnKill(()=>
            {
                ResetScale();
            });
            pulseTween.Kill();
        }
    }

    /// <summary>
    /// The slot takes over the hand object: it is hidden and moved onto the slot now, and
    /// StopHandPulseAnimation destroys it. If a timer is already pending, the new hand replaces the
    /// stored reference but no new timer starts.
    /// </summary>
    public void RegisterHandPulseAnimation(GameObject pulsingHand)
    {
        this.pulsingHand = pulsingHand;
        pulsingHand.SetActive(false);
        pulsingHand.transform.position = transform.position;

        if(_handPulseTweenCoroutine == null)
        {
            _handPulseTweenCoroutine = StartCoroutine(StartHandPulseAnimation());
        }
    }

    private IEnumerator StartHandPulseAnimation()
    {
        yield return new WaitForSeconds(HandIconPulseDelay);
        // The pulse is stopped before the hand is shown, so the hand takes its place rather than
        // running alongside it.
        StopPulseTween();
        if (pulsingHand != null)
        {
            pulsingHand.SetActive(true);
        }
    }
    

    private void StopHandPulseAnimation()
    {
        if (_handPulseTweenCoroutine != null)
        {
            StopCoroutine(_handPulseTweenCoroutine);
            _handPulseTweenCoroutine = null;
        }

        if (pulsingHand != null)
        {
            // The hand is destroyed, not just hidden, so any reference the caller kept becomes
            // invalid.
            Destroy(pulsingHand);
        }
        pulsingHand = null;
    }

    /// <summary>
    /// The event arguments are ignored; any scroll cancels both prompts.
    /// </summary>
    private void OnGameboardScrolled(params object[] args)
    {
        StopHandPulseAnimation();
        StopPulseTween();
    }
    
    private void ResetScale()
    {
        transform.localScale = ORIGINAL_SCALE;
    }

    /// <summary>
    /// With animation, the canvas group fades over 0.3 s and the clearing happens in OnKill, which
    /// runs on completion or early kill. Alpha is set back to 1 so the slot is visible the next
    /// time it is used. Only the immediate path turns the outline on.
    /// </summary>
    public void Reset(bool withAnimation = false)
    {
        StopPulseTween();
        StopHandPulseAnimation();

        if (withAnimation)
        {
            _canvasGroup.DOFade(0f, 0.3f)
                .OnKill(() =>
                {
                    enableScoreText.text = string.Empty;
                    enableScoreText.gameObject.SetActive(false);
                    disableScoreText.gameObject.SetActive(false);
                    _canvasGroup.alpha = 1f;
                    scoreButton.gameObject.SetActive(false);
                });
        }
        else
        {
            enableScoreText.text = string.Empty;
            enableScoreText.gameObject.SetActive(false);
            disableScoreText.gameObject.SetActive(false);
            scoreButton.gameObject.SetActive(false);
            _outline.enabled = true;
        }

        // This runs right away, even while a fade is still going.
        scoreButton.interactable = true;
    }
    /// <summary>
    /// If the device is offline, the method shows a notification and returns before touching the
    /// prompts, so any pulse or hand keeps running. Otherwise it stops them, applies the highlight
    /// gradient and raises word-selected with the row index stored by EnableScoreSlot.
    /// </summary>
    public void PlayWord()
    {
        //  check for internet
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        StopPulseTween();
        StopHandPulseAnimation();
        backgroundWELRERENGradient.color1 = new Color32(146, 251, 239, 255);
        backgroundWELRERENGradient.color2 = new Color32(120, 251, 196, 255);
        BaseGameboardScreen.RaiseOnWordSelected(_rowIndex);
    }

    #region ROTATE_SCORE_BUTTON_METHODS
    /// <summary>
    /// The steps are added to the caller's sequence, which owns their timing. A temporary Canvas
    /// with override sorting draws the slot above its siblings until the final fade removes it.
    /// score must parse as an integer, because it is passed to int.Parse.
    /// </summary>
    public Sequence RotateScoreButtonAnimation(Sequence sequence, string score = "",bool isUser = true)
    {
        sequence.Append(gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), .3f).OnStart(() =>
        {
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            if (string.IsNullOrEmpty(score))
                score = enableScoreText.text;
            DisableScoreSlot(score);
            SetupScoreButtonRays(score);
        }));
        // A flip to -90° on X and back, 0.2 s each way, turns the slot edge-on and then face-on
        // again.
        sequence.Append(gameObject.transform.DORotate(new Vector3(-90, 0, 0), 0.2f));
        sequence.Append(gameObject.transform.DORotate(new Vector3(0, 0, 0), 0.2f));
        sequence.AppendCallback(() =>
        {
            scoreButtonRays.PlayAnimation();
            // The updated score goes to the regular HUD when the gameboard is the top screen, and
            // to the first-time-user HUD otherwise.
            if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
                GameboardTopHUD.RaiseOnUpdateScoreWithAnimation(isUser, int.Parse(score));
            else
                GameboardFtueTopHud.RaiseOnUpdateScoreWithAnimation(isUser, int.Parse(score));
        });
        sequence.Append(gameObject.transform.DOScale(new Vector3(0.6640625f, 0.6640625f, 1f), 0.3f));
        // Join runs the focus ring's growth from 0 to 2 at the same time as the shrink back to
        // resting scale.
        sequence.Join(
        circularFocus.transform.DOScale(new Vector3(2f, 2f, 2f),
        .3f).OnStart(() =>
        {
            circularFocus.transform.localScale = Vector3.zero;
            circularFocus.gameObject.SetActive(true);
        }));
        sequence.Append(circularFocus.DOFade(0f, .25f).OnComplete(() =>
        {
            circularFocus.gameObject.SetActive(false);
            Destroy(GetComponent<Canvas>());
        }));
        // On kill, early or at the end, the slot's scale and rotation are restored, the focus ring
        // is hidden and the rays object is destroyed.
        sequence.OnKill(() =>
        {
            gameObject.transform.localScale = new Vector3(0.6640625f, 0.6640625f, 1f);
            gameObject.transform.rotation = Quaternion.identity;
            circularFocus.gameObject.SetActive(false);
            if (scoreButtonRays != null)
                Destroy(scoreButtonRays.gameObject);
        });
        return sequence;
    }

    void SetupScoreButtonRays(string score)
    {
        // The rays are made the first child so they draw behind the slot's other children, and are
        // placed 90 units above the slot.
        var raysGO = Instantiate(ScoreButtonRays, transform);
        raysGO.transform.SetAsFirstSibling();
        scoreButtonRays = raysGO.GetComponent<ScoreButtonRays>();
        scoreButtonRays.Setup(score);

        RectTransform rectTransform = scoreButtonRays.GetComponent<RectTransform>();
        RectTransform buttonRectTransform = GetComponent<RectTransform>();
        rectTransform.position = new Vector3(transform.position.x,
            transform.position.y + SCORE_BUTTON_RAYS_Y_OFFSET);
        // Dividing by the slot's scale offsets the parent's scaling. For example, a 200-unit-wide
        // slot at scale 0.5 gives rays 400 units wide before scaling.
        rectTransform.sizeDelta = new Vector2(buttonRectTransform.sizeDelta.x / buttonRectTransform.localScale.x,
            rectTransform.sizeDelta.y / buttonRectTransform.localScale.y);
        raysGO.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Uses the same gradient as PlayWord and writes the score into both labels, but shows only the
    /// enabled one.
    /// </summary>
    public void HighlightScoreSlot(int score)
    {
        backgroundWELRERENGradient.color1 = new Color32(146, 251, 239, 255);
        backgroundWELRERENGradient.color2 = new Color32(120, 251, 196, 255);
        enableScoreText.text = score.ToString();
        disableScoreText.text = score.ToString();
        enableScoreText.gameObject.SetActive(true);
        scoreButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Set's the current row of the score slot
    /// </summary>
    /// <param name="row"></param>
    public void SetScoreSlotRow(int row)
    {
        _scoreSlotRow = row;
        // The Button is added on the first call only, so later calls just update the row without
        // adding duplicate listeners.
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(ScoreSlotButtonClicked);
        }
    }

    /// <summary>
    /// Button click event
    /// </summary>
    public void ScoreSlotButtonClicked()
    {
        int selectedWordIndex = _scoreSlotRow;
        // Reports the row set by SetScoreSlotRow, not the row index from EnableScoreSlot.
        BaseGameboardScreen.RaiseOnDebugPlayWord(selectedWordIndex);
    }

    /// <summary>
    /// Toggle button to disable / enable when debug button is clicked
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleButtonOnScoreSlot(bool toggle)
    {
        // Does nothing until SetScoreSlotRow has created the button.
        if (button != null)
        {
            button.enabled = toggle;
        }
    }
}
