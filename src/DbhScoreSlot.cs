/*
 * Drives one score button slot on a game board row. EnableScoreSlot pops the button in with a
 * delay staggered by row, ShowPulseTween starts a looping scale pulse after a delay that depends
 * on the turn count, and PlayWord or DisableScoreSlot stop the pulse and the hand prompt and
 * recolour the gradients. The two coroutine handles and pulseTween are shared state: the stop
 * methods clear the handles and kill the tween, so that a later ShowPulseTween, which only starts
 * when its handle is null, can run again. RotateScoreButtonAnimation appends a flip-and-rays
 * reveal to a caller's DOTween Sequence. Reset hides the slot and makes it interactable again for
 * reuse.
 */
using System.Collections;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DbhScoreSlot
:MonoBehaviour
{
    [SerializeField]
    private Button scoreButton;
    
    [SerializeField]
    private WELRERENGradient backgroundWELRERENGradient;
    
    [SerializeField]
    private Outline _outline;
    
    [SerializeField]
    private CanvasGroup _canvasGroup;
    
    [SerializeField]
    private WELRERENImage circularFocus;
    
    [SerializeField]
    private AnimationCurve scoreSlotEnableAnimCurve;
    
    [SerializeField]
    private GameObject _tick;
    
    [SerializeField]
    private WELRERENGradient _tickImageWELRERENGradient;

    /// <summary>
    /// World-space amount added to the slot's y position when SetupScoreButtonRays places the rays
    /// object.
    /// </summary>
    private const float SCORE_BUTTON_RAYS_Y_OFFSET = 90f;
    /// <summary>
    /// Hand prompt delay used only while TotalTurnCount is 0, before any turn-based timing applies.
    /// </summary>
    private const float TIME_TO_SHOW_HAND_PULSE_ANIMATION = 4f;
    private static readonly Color32 ENABLE_COLOR_TOP = new Color32(65, 236, 103, 255);
    private static readonly Color32 ENABLE_COLOR_BOTTOM = new Color32(33, 163, 62, 255);
    private static readonly Color32 PLAY_ANIM_COLOR_TOP = new Color32(146, 251, 239, 255);
    private static readonly Color32 PLAY_ANIM_COLOR_BOTTOM = new Color32(120, 251, 196, 255);
    private static readonly Color32 DISABLE_COLOR_TOP = new Color32(219, 223, 255, 255);
    private static readonly Color32 DISABLE_COLOR_BOTTOM = new Color32(207, 212, 255, 255);
    private static readonly Color32 ENABLE_TICK_COLOR_TOP = new Color32(254, 255, 254, 255);
    private static readonly Color32 ENABLE_TICK_COLOR_BOTTOM = new Color32(240, 253, 239, 255);
    private static readonly Color32 DISABLE_TICK_COLOR_TOP = new Color32(160, 164, 208, 255);
    private static readonly Color32 DISABLE_TICK_COLOR_BOTTOM = new Color32(127, 131, 169, 255);

    /// <summary>
    /// Resting scale of the slot, restored by ResetScale; RotateScoreButtonAnimation writes the
    /// same numbers literally, so both must change together or slots end at different sizes after a
    /// reveal.
    /// </summary>
    private readonly Vector3 ORIGINAL_SCALE = new Vector3(0.6640625f, 0.6640625f, 1f);
    /// <summary>
    /// Target of the pulse; the yoyo loop swings the slot between its current scale and this one.
    /// </summary>
    private readonly Vector3 SIZE_FOR_SCALE_ANIM = new Vector3(0.7f, 0.7f, 1f);
    private readonly float TIME_FOR_SCALE_ANIM = 0.3f;
    private readonly float DELAY_BEFORE_PULSE_TWEEN = 2f;

    private bool isOpponentScoreSlot = false;
    private float ENABLED_BUTTON_SCALE_DURATION = 0.3f;
    /// <summary>
    /// Multiplied by the row index in EnableScoreSlot, so row 4 starts growing 4 × 0.025 = 0.1 s
    /// after row 0.
    /// </summary>
    private float ENABLED_BUTTON_SCALE_DELAY = 0.025f;
    private int _rowIndex = 0;
    private Tween pulseTween;
    private GameObject pulsingHand;
    private Coroutine _pulseTweenCoroutine;
    private Coroutine _handPulseTweenCoroutine;
    private DbhScoreButtonRays scoreButtonRays;

    /// <summary>
    /// Picks the pulse delay by turn band: turns 0–9 use buttonDelayTillMove10, 10–19
    /// buttonDelayMove10Above, 20 and up buttonDelayMove20Above; for example TotalTurnCount 15
    /// returns buttonDelayMove10Above.
    /// </summary>
    private float SlotPulseDelay
    {
        get
        {
            if (Game.GameInstance.TotalTurnCount < 10)
            {
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayTillMove10;
            }
            else if (Game.GameInstance.TotalTurnCount < 20)
            {
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove10Above;
            }
            else
                return RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove20Above;
        }
    }

    /// <summary>
    /// Adds the hand delay to the button delay of the same turn band, so the hand appears that long
    /// after the slot pulse would have started; at turn 0 the fixed 4 s is used alone.
    /// </summary>
    private float HandIconPulseDelay
    {
        get
        {
            if (Game.GameInstance.TotalTurnCount == 0)
            {
                return TIME_TO_SHOW_HAND_PULSE_ANIMATION;
            }
            else if (Game.GameInstance.TotalTurnCount < 10)
            {
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayTillMove10 + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayTillMove10;
            }
            else if (Game.GameInstance.TotalTurnCount < 20)
            {
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayMove10Above + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove10Above;
            }
            else
                return RuntimeWrapper.ScorePromptsTimingsNew.handIconDelayMove20Above + RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayMove20Above;
        }
    }

    /// <summary>
    /// Each read calls the asset loader again for the prefab in the named bundle and returns
    /// whatever it gives back, so callers get no cached instance.
    /// </summary>
    private GameObject ScoreButtonRays
    {
        get
        {
            GameObject scoreButtonRaysPrefab = null;

            scoreButtonRaysPrefab = (GameObject)WordOnAssetLoader.LoadAsset(scoreButtonRaysPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "DbhScoreButtonRays", "dailybingohunt", false);

            return scoreButtonRaysPrefab;
        }
    }

    public void EnableScoreSlot(int rowIndex)
    {
        _rowIndex = rowIndex;
        scoreButton.gameObject.SetActive(true);
        // Starts from zero scale so the tween below grows the button in from nothing.
        scoreButton.transform.localScale = Vector3.zero;
        backgroundWELRERENGradient.color1 = ENABLE_COLOR_TOP;
        backgroundWELRERENGradient.color2 = ENABLE_COLOR_BOTTOM;
        _tickImageWELRERENGradient.color1 = ENABLE_TICK_COLOR_TOP;
        _tickImageWELRERENGradient.color2 = ENABLE_TICK_COLOR_BOTTOM;
        _tick.SetActive(true);

        // OnKill forces full scale if the tween is killed early, and also runs on normal
        // completion. The WaitForCompletion result is not yielded, so the method returns straight
        // away.
        scoreButton.transform.DOScale(Vector3.one, ENABLED_BUTTON_SCALE_DURATION).OnKill(() =>
        {
            scoreButton.transform.localScale = Vector3.one;
        }).SetDelay(ENABLED_BUTTON_SCALE_DELAY * rowIndex).SetEase(scoreSlotEnableAnimCurve).WaitForCompletion();

        _outline.enabled = false;
    }

    /// <summary>
    /// Leaves the button and tick visible but recoloured with the disabled gradients and not
    /// clickable, after stopping any pulse or hand prompt.
    /// </summary>
    public void DisableScoreSlot()
    {
        _tick.SetActive(true);
        StopPulseTween();
        StopHandPulseAnimation();
        _tickImageWELRERENGradient.color1 = DISABLE_TICK_COLOR_TOP;
        _tickImageWELRERENGradient.color2 = DISABLE_TICK_COLOR_BOTTOM;
        scoreButton.gameObject.SetActive(true);
        backgroundWELRERENGradient.color1 = DISABLE_COLOR_TOP;
        backgroundWELRERENGradient.color2 = DISABLE_COLOR_BOTTOM;
        scoreButton.interactable = false;
        _outline.enabled = false;
    }

    public void ToggleScoreButtonClick(bool clickable)
    {
        scoreButton.interactable = clickable;
    }

    public void ShowPulseTween()
    {
        // Guard against stacking: a second call while the delay coroutine is alive does nothing.
        if (_pulseTweenCoroutine == null)
            _pulseTweenCoroutine = StartCoroutine(StartPulseTween());
    }

    private IEnumerator StartPulseTween()
    {
        yield return new WaitForSeconds(SlotPulseDelay);
        // A loop count of -1 repeats forever; only StopPulseTween ends it. The tracking counter
        // below fires once each time a pulse starts.
        pulseTween = transform.DOScale(SIZE_FOR_SCALE_ANIM, TIME_FOR_SCALE_ANIM).SetLoops(-1, LoopType.Yoyo);

        Track.TrackCounter("gratification",
                                   StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(),
                                          StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo.ToString(),
                                          "score_prompt", "", "", Game.GameInstance.TotalTurnCount.ToString());
    }

    private void StopPulseTween()
    {
        // The coroutine is stopped first so that a delay still pending cannot create a new tween
        // after this one is killed.
        if (_pulseTweenCoroutine != null)
        {
            StopCoroutine(_pulseTweenCoroutine);
            _pulseTweenCoroutine = null;
        }

        if (pulseTween != null && (pulseTween.IsActive() || pulseTween.IsPlaying()))
        {
            // The yoyo can be killed mid-swing, so the kill callback puts the slot back to
            // ORIGINAL_SCALE.
            pulseTween.OnKill(() => { ResetScale(); });
            pulseTween.Kill();
        }
    }

    /// <summary>
    /// After the hand delay, the slot pulse is stopped so that only the hand prompt is shown;
    /// nothing is shown if pulsingHand is unset.
    /// </summary>
    private IEnumerator StartHandPulseAnimation()
    {
        yield return new WaitForSeconds(HandIconPulseDelay);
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
            // The hand object is destroyed, not just hidden, and the reference is cleared in
            // either case.
            Destroy(pulsingHand);
        }
        pulsingHand = null;
    }

    private void ResetScale()
    {
        transform.localScale = ORIGINAL_SCALE;
    }

    public void Reset(bool withAnimation = false)
    {
        StopPulseTween();
        StopHandPulseAnimation();
        // With animation, the button hides only once the 0.3 s fade ends or is killed, and alpha
        // goes back to 1 for the next use. Without it, the button hides at once and the outline
        // comes back. The interactable flag and the tick are reset in both cases.
        if (withAnimation)
        {
            _canvasGroup.DOFade(0, 0.3f).OnKill(() =>
            {
                _canvasGroup.alpha = 1;
                scoreButton.gameObject.SetActive(false);
            });
        }
        else
        {
            scoreButton.gameObject.SetActive(false);
            _outline.enabled = true;
        }
        scoreButton.interactable = true;
        _tick.SetActive(false);
    }

    public void PlayWord()
    {
        // When offline, the method returns before stopping the pulse or recolouring, so the slot
        // stays as it was.
        if (!UIController.instance.CheckForInternet())
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        StopPulseTween();
        StopHandPulseAnimation();

        backgroundWELRERENGradient.color1 = PLAY_ANIM_COLOR_TOP;
        backgroundWELRERENGradient.color2 = PLAY_ANIM_COLOR_BOTTOM;

        // Uses the row index stored by EnableScoreSlot, not _scoreSlotRow.
        DbhGameboardScreen.RaiseOnWordSelected(_rowIndex);
    }

    /// <summary>
    /// Appends to the caller's sequence, which plays it: grow to scale 1 in 0.3 s, flip to -90° and
    /// back on x in 0.2 s each, play the rays, then shrink to resting scale in 0.3 s while the
    /// focus ring grows to 2, then fade the ring out in 0.25 s, for about 1.25 s in total.
    /// </summary>
    public Sequence RotateScoreButtonAnimation(Sequence sequence, string score = "", bool isUser = true)
    {
        sequence.Append(gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.3f).OnStart(() =>
        {
            // The added Canvas with override sorting draws the slot above its siblings during the
            // flip; the final fade's OnComplete destroys it.
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            DisableScoreSlot();
            SetupScoreButtonRays(score);
        }));

        sequence.Append(gameObject.transform.DORotate(new Vector3(-90, 0, 0), 0.2f));

        sequence.Append(gameObject.transform.DORotate(new Vector3(0, 0, 0), 0.2f));

        sequence.AppendCallback(() =>
        {
            // scoreButtonRays is assigned by SetupScoreButtonRays in the first step's OnStart,
            // which runs before this callback.
            scoreButtonRays.PlayAnimation();
        });

        sequence.Append(gameObject.transform.DOScale(new Vector3(0.6640625f, 0.6640625f, 1), 0.3f));
        sequence.Join(circularFocus.transform.DOScale(new Vector3(2f, 2f, 2f), 0.3f).OnStart(() =>
        {
            circularFocus.transform.localScale = Vector3.zero;
            circularFocus.gameObject.SetActive(true);
        }));
        sequence.Append(circularFocus.DOFade(0, 0.25f).OnComplete(() =>
        {
            circularFocus.gameObject.SetActive(false);
            Destroy(GetComponent<Canvas>());
        }));

        // The kill callback restores scale, rotation and the focus ring, and destroys the rays.
        // The rays exist only once the first step has started.
        sequence.OnKill(() =>
        {
            // Runs when the sequence completes or is killed, leaving the slot at resting scale,
            // unrotated and with the ring hidden. The rays are destroyed only if the first step
            // ever started.
            gameObject.transform.localScale = new Vector3(0.6640625f, 0.6640625f, 1);
            gameObject.transform.rotation = Quaternion.identity;
            circularFocus.gameObject.SetActive(false);
            if (scoreButtonRays != null)
                Destroy(scoreButtonRays.gameObject);
        });

        return sequence;

    }

    private void SetupScoreButtonRays(string score)
    {
        var _scoreButtonRays = Instantiate(ScoreButtonRays, transform);
        // First sibling renders behind the slot's other children.
        _scoreButtonRays.transform.SetAsFirstSibling();
        scoreButtonRays = _scoreButtonRays.GetComponent<DbhScoreButtonRays>();
        RectTransform rectTransform = scoreButtonRays.GetComponent<RectTransform>();
        RectTransform originalRectTransform = GetComponent<RectTransform>();
        rectTransform.position = new Vector3(transform.position.x, transform.position.y + SCORE_BUTTON_RAYS_Y_OFFSET);
        // The rays are a child of the slot, so their size is multiplied by the slot's scale;
        // dividing undoes that. For example, a slot 200 wide at x scale 0.5 gives the rays a width
        // of 400. The height uses the rays' own height.
        rectTransform.sizeDelta = new Vector2(originalRectTransform.sizeDelta.x / originalRectTransform.localScale.x, rectTransform.sizeDelta.y / originalRectTransform.localScale.y);
        _scoreButtonRays.SetActive(false);
    }

    /// <summary>
    /// Row index used only by the click handler below; it is separate from _rowIndex.
    /// </summary>
    private int _scoreSlotRow;

    public void SetScoreSlotRow(int row)
    {
        _scoreSlotRow = row;

        // The Button is added and wired on the first call only, so later calls just update the row
        // without adding more listeners.
        if (button == null){
            button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(ScoreSlotButtonClicked);
        }
    }

    private Button button;

    private void ScoreSlotButtonClicked()
    {
        DbhGameboardScreen.RaiseOnDebugPlayWord(_scoreSlotRow);
    }
}
