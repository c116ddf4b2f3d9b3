/*
 * Drives one selectable feedback option in the rating popup. Init takes the label from the first
 * argument and starts the panel in the unselected look. The two state methods swap palette colors,
 * tick visibility and text shadow, then reapply theming. The fade methods show or hide the whole
 * panel through its canvas group, and one tween field holds the current fade so each new fade
 * kills the previous one.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RateUsFeedbackTogglePanelV2 : TogglePanel
{
    [SerializeField] private WELRERENText _feedbackText;
    [SerializeField] private GameObject _tickImage;
    [SerializeField] private WELRERENImage _innerCircleImage;
    [SerializeField] private WELRERENImage _containerImage;
    [SerializeField] private PSTrueShadow _textShadow;
    [SerializeField] private CanvasGroup _containerCanvasGroup;

    /// <summary>
    /// Holds the running fade so the next fade can kill it. Without this, a fade-out's completion
    /// callback could deactivate the panel after a later fade-in had already started.
    /// </summary>
    private Tween _fadeTween;

    public string FeedbackText => _feedbackText.text;

    public override void Init(string uniqueID, params object[] args)
    {
        base.Init(uniqueID, args);
        // Only a string in the first slot becomes the label. Null, empty or non-string arguments
        // leave the serialized text unchanged.
        if (args != null && args.Length >= 1 && args[0] is string)
        {
            _feedbackText.text = (string)args[0];
        }
        InitToggleDisabledState();
    }

    public void InitToggleEnabledState()
    {
        _tickImage.SetActive(true);

        _innerCircleImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._6);
        _containerImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._9);
        _feedbackText.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._6);
        _textShadow.enabled = false;

        OnThemedSetup();
    }

    public void InitToggleDisabledState()
    {
        _tickImage.SetActive(false);

        _innerCircleImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._2);
        _containerImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._4);
        _feedbackText.themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._6);
        _textShadow.enabled = true;

        OnThemedSetup();
    }

    /// <summary>
    /// The state methods only assign colors. This call pushes them into each themed component, so
    /// it must run last.
    /// </summary>
    private void OnThemedSetup()
    {
        _innerCircleImage.OnThemedSetup();
        _containerImage.OnThemedSetup();
        _feedbackText.OnThemedSetup();
        _textShadow.OnThemedSetup();
    }

    public void PlayFadeOutAnimation(float time)
    {
        _fadeTween?.Kill();
        // The panel is deactivated only once the fade completes, so it stays visible while fading.
        _fadeTween = _containerCanvasGroup.DOFade(0f, time).OnComplete(() => gameObject.SetActive(false));
    }

    public void PlayFadeInAnimation(float time)
    {
        _fadeTween?.Kill();
        gameObject.SetActive(true);
        _containerCanvasGroup.alpha = 0f;
        _fadeTween = _containerCanvasGroup.DOFade(1f, time);
    }
}
