/*
 * Animates a switch knob between left and right anchors. A click on an attached Button or a call
 * to SetState runs ToggleState, which tweens the anchors, pivot and color over transitionTime and
 * a punch scale over DURATION. It records the new state at once. animationInProgress blocks
 * further toggles until the punch tween completes, and OnTrue or OnFalse fire when the pivot tween
 * completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WELRERENToggleSwitch : MonoBehaviour
{
    public bool state;
    public float transitionTime;
    /// <summary>
    /// Set when the tweens start and cleared only by the punch-scale completion, so toggles
    /// arriving in that window are dropped.
    /// </summary>
    private bool animationInProgress;
    public Color enabledColor;
    public Color disabledColor;
    private static readonly Vector3 FINAL_LOCAL_SCALE = new Vector3(1.4f, 1.4f, 1.4f);
    private static readonly Vector2 ANCHORS_LEFT = new Vector2(0, .5f);
    private static readonly Vector2 ANCHORS_RIGHT = new Vector2(1, .5f);
    private static readonly Vector2 PIVOT_ON = new Vector2(0.75f, .5f);
    private static readonly Vector2 PIVOT_OFF = new Vector2(0.25f, .5f);
    public UnityEvent OnTrue;
    public UnityEvent OnFalse;
    private Button button;
    public RectTransform knob;
    /// <summary>
    /// The lock is released after this fixed time whatever transitionTime is.
    /// </summary>
    private const float DURATION = 0.5f;

    void Awake()
    {
        // The Button is optional; without one, the switch changes only through SetState or
        // ToggleState.
        if (GetComponent<Button>() != null)
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                if (!animationInProgress)
                {
                    ToggleState(!state);
                }
            });
        }
    }

    public void SetState(bool state)
    {
        if (!animationInProgress)
        {
            ToggleState(state);
        }
    }

    //update knob state to on / off
    public virtual void ToggleState(bool state)
    {
        // This runs before the lock check, so even an ignored call snaps the knob to 1.4 scale.
        // The punch starts from this scale and is restored to it on completion.
        knob.localScale = FINAL_LOCAL_SCALE;
        
        if (!animationInProgress)
        {
            animationInProgress = true;
            if (state)
            {
                knob.DOAnchorMin(ANCHORS_RIGHT, transitionTime);
                knob.DOAnchorMax(ANCHORS_RIGHT, transitionTime);
                knob.DOPunchScale(Vector3.one * 0.2f, DURATION).OnComplete((() =>
                {
                    knob.localScale = FINAL_LOCAL_SCALE;
                    animationInProgress = false;
                }));
                // Listeners run after transitionTime, while state has already been updated below.
                knob.DOPivot(PIVOT_ON, transitionTime).OnComplete((() =>
                {
                    OnTrue.Invoke();
                }));

                knob.GetComponent<WELREREN.WELRERENImage>().DOColor(enabledColor, transitionTime);
            }
            else
            {
                knob.DOAnchorMin(ANCHORS_LEFT, transitionTime);
                knob.DOAnchorMax(ANCHORS_LEFT, transitionTime);
                knob.DOPunchScale(Vector3.one * 0.2f, DURATION).OnComplete((() =>
                {
                    knob.localScale = FINAL_LOCAL_SCALE;
                    animationInProgress = false;
                }));
                knob.DOPivot(PIVOT_OFF, transitionTime).OnComplete((() =>
                {
                    OnFalse.Invoke();
                }));

                knob.GetComponent<WELREREN.WELRERENImage>().DOColor(disabledColor, transitionTime);
            }

            // The new state is stored as soon as the tweens start, so readers see it before the
            // animation ends.
            this.state = state;
        }
    }
}
