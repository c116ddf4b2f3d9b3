/*
 * Runs an animated on/off switch. The knob jumps its anchors to the right or left edge, slides its
 * pivot across, and plays a punch-scale bounce, while the track, knob gradient, shadow and label
 * switch between green and neutral palette colors. Changes come from a Button on the same
 * GameObject or from SetState. Both pass through ToggleState, where animationInProgress holds off
 * new changes until the bounce ends. OnTrue and OnFalse fire when the pivot tween ends, which is
 * timed by transitionTime rather than by the bounce.
 */
using DG.Tweening;
using JetBrains.Annotations;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WELRERENToggleSwitchV2 : MonoBehaviour
{
    [SerializeField] private WELRERENImage toggleButton;
    [SerializeField] private WELRERENGradient knobGradient;
    [SerializeField] private PSTrueShadow knobShadow;
    [SerializeField] private WELRERENText toggleText;
    /// <summary>
    /// Length of the knob bounce, which is also how long the animation lock is held.
    /// </summary>
    private const float DURATION = 0.5f;
    /// <summary>
    /// Resting knob scale, which is restored after each bounce.
    /// </summary>
    private static readonly Vector3 FINAL_LOCAL_SCALE = new Vector3(1.12f, 1.12f, 1.0f);

    /// <summary>
    /// Writing this field directly neither moves the knob nor changes colors. Only ToggleState does
    /// both.
    /// </summary>
    public bool state;
    public float transitionTime;
    private bool animationInProgress;

    /// <summary>
    /// Both anchors are set to the same point, which pins the knob to the middle of the left or
    /// right edge.
    /// </summary>
    private static readonly Vector2 ANCHORS_LEFT = new Vector2(0.0f, 0.5f);
    private static readonly Vector2 ANCHORS_RIGHT = new Vector2(1.0f, 0.5f);
    /// <summary>
    /// The pivot side matches the anchor side, so with anchored position unchanged, the knob's
    /// right edge sits on the right edge when on and its left edge on the left edge when off.
    /// </summary>
    private static readonly Vector2 PIVOT_ON = new Vector2(1f, 0.5f);
    private static readonly Vector2 PIVOT_OFF = new Vector2(0f, 0.5f);

    [CanBeNull]public System.Action OnTrue;
    [CanBeNull]public System.Action OnFalse;
    private Button button;

    private readonly WELRERENColorInPalette ENABLE_STATE = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._6);
    private readonly WELRERENColorInPalette ENABLE_BUTTON_COLOR1 = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
    private readonly WELRERENColorInPalette ENABLE_BUTTON_COLOR2 = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
    private readonly WELRERENColorInPalette ENABLE_BUTTON_SHADOW = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._2);
    private readonly WELRERENColorInPalette ENABLE_TEXT_COLOR = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);

    private readonly WELRERENColorInPalette DISABLE_STATE = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._8);
    private readonly WELRERENColorInPalette DISABLE_BUTTON_COLOR1 = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._6);
    private readonly WELRERENColorInPalette DISABLE_BUTTON_COLOR2 = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
    private readonly WELRERENColorInPalette DISABLE_TEXT_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);
    private readonly WELRERENColorInPalette DISABLE_BUTTON_SHADOW = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);
    public RectTransform knob;

    /// <summary>
    /// The click handler is wired only when a Button is on this GameObject. Each click flips the
    /// current state, and clicks during an animation are dropped.
    /// </summary>
    void Awake()
    {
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

    /// <summary>
    /// The request is dropped while animating. Passing the current state still replays the bounce,
    /// recolors and fires the callback again, because no equality check is made.
    /// </summary>
    public void SetState(bool state)
    {
        if (!animationInProgress)
        {
            ToggleState(state);
        }
    }

    public void ToggleState(bool state)
    {
        // Sanity Reset
        knob.localScale = FINAL_LOCAL_SCALE;
        
        if (!animationInProgress)
        {
            // The lock is released only in the bounce's OnComplete, after 0.5 s. If transitionTime
            // is longer, a new toggle can start while the previous slide is still running.
            animationInProgress = true;

            if (state)
            {
                knob.DOAnchorMin(ANCHORS_RIGHT, transitionTime);
                knob.DOAnchorMax(ANCHORS_RIGHT, transitionTime);
                // The punch oscillates the scale by up to 0.2 on each axis, and OnComplete snaps
                // it back to exactly 1.12, so the knob rests at the same scale every time.
                knob
                    .DOPunchScale(Vector3.one * 0.2f, DURATION)
                    .OnComplete(() =>
                    {
                        knob.localScale = FINAL_LOCAL_SCALE;
                        animationInProgress = false;
                    }
                );

                // OnTrue fires after transitionTime, when the pivot tween ends, independent of
                // when the lock is released.
                knob.DOPivot(PIVOT_ON, transitionTime)
                    .OnComplete(() =>
                    {
                        OnTrue?.Invoke();
                    }
                );
            }
            else
            {
                knob.DOAnchorMin(ANCHORS_LEFT, transitionTime);
                knob.DOAnchorMax(ANCHORS_LEFT, transitionTime);
                knob
                    .DOPunchScale(Vector3.one * 0.2f, DURATION)
                    .OnComplete(() =>
                        {
                            knob.localScale = FINAL_LOCAL_SCALE;
                            animationInProgress = false;
                        }
                    );
                
                knob.DOPivot(PIVOT_OFF, transitionTime)
                    .OnComplete(() => {
                            OnFalse?.Invoke();
                        }
                    );
            }

            // The state and colors change at once, before the knob has finished moving.
            this.state = state;
            SetupUI(state);
        }
    }

    /// <summary>
    /// Each themed color is assigned first and then applied by OnThemedSetup. Setting a color
    /// without that call would leave the old one showing.
    /// </summary>
    private void SetupUI(bool buttonState)
    {
        if (buttonState)
        {
            toggleButton.themedColor = ENABLE_STATE;
            toggleButton.OnThemedSetup();
            knobGradient.m_Color1_In_Palette = ENABLE_BUTTON_COLOR1;
            knobGradient.m_Color2_In_Palette = ENABLE_BUTTON_COLOR2;
            knobGradient.OnThemedSetup();
            knobShadow.ThemedColor = ENABLE_BUTTON_SHADOW;
            knobShadow.OnThemedSetup();
            // The label sits on the side opposite the knob: on the left when on, on the right when
            // off.
            toggleText.alignment = TextAlignmentOptions.Left;
            toggleText.themedColor = ENABLE_TEXT_COLOR;
            toggleText.text = "ON";
            toggleText.OnThemedSetup();
        }
        else
        {
            toggleButton.themedColor = DISABLE_STATE;
            toggleButton.OnThemedSetup();
            knobGradient.m_Color1_In_Palette = DISABLE_BUTTON_COLOR1;
            knobGradient.m_Color2_In_Palette = DISABLE_BUTTON_COLOR2;
            knobGradient.OnThemedSetup();
            knobShadow.ThemedColor = DISABLE_BUTTON_SHADOW;
            knobShadow.OnThemedSetup();
            toggleText.alignment = TextAlignmentOptions.Right;
            toggleText.themedColor = DISABLE_TEXT_COLOR;
            toggleText.text = "OFF";
            toggleText.OnThemedSetup();
        }
    }
}
