using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class NudgeButton : MonoBehaviour
{
    /// <summary>
    /// Shake offsets in pixels from the icon's rest position: left 8, right 3, left 5, right 3,
    /// then back to zero.
    /// </summary>
    private static Vector2 ICON_POS_LEFT = new Vector2(-8, 0);
    private static Vector2 ICON_POS_LEFT_D = new Vector2(-5, 0);
    private static Vector2 ICON_POS_RIGHT = new Vector2(3, 0);
    
    [Space] [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform _iconTransform;
    [SerializeField] private PSTrueShadow _psTrueShadow;
    [SerializeField] private CanvasGroup _disabledOverlayCanvasGroup;

    private Sequence _animSequence;
    private bool _buttonEnabled;
    
    public bool ButtonEnabled
    {
        get { return _buttonEnabled; }
    }
    
    public void PlayNudgeButtonAnimation()
    {
        // Greys the button out at time 0 and then shakes. A new call does not kill the previous
        // sequence.
        _animSequence = DOTween.Sequence();
        _animSequence.InsertCallback(0f, () =>
        {
            InitButtonState(false); 
        });

        _animSequence.OnComplete(() => 
        { 
            PlayNudgeIconShakeAnimSequence();
        });
    }
    
    public void SetButtonState(bool enabled)
    {
        _buttonEnabled = enabled;
        InitButtonState(_buttonEnabled);
    }

    /// <summary>
    /// Changes only the visuals; unlike SetButtonState it leaves ButtonEnabled unchanged.
    /// </summary>
    public void InitButtonState(bool enabled)
    {
        if (enabled)
        {
            _disabledOverlayCanvasGroup.gameObject.SetActive(false);
            _disabledOverlayCanvasGroup.alpha = 0;
            _psTrueShadow.enabled = true;
        }
        else
        {
            _disabledOverlayCanvasGroup.gameObject.SetActive(true);
            _disabledOverlayCanvasGroup.alpha = 1;
            _psTrueShadow.enabled = false;
        }
    }

    private void PlayNudgeIconShakeAnimSequence()
    {
        Sequence animationSequence = DOTween.Sequence();
        animationSequence.Insert(0f,_iconTransform.DOAnchorPos(ICON_POS_LEFT,0.1f));
        animationSequence.Insert(0.1f,_iconTransform.DOAnchorPos(ICON_POS_RIGHT,0.15f));
        animationSequence.Insert(0.25f,_iconTransform.DOAnchorPos(ICON_POS_LEFT_D,0.15f));
        animationSequence.Insert(0.4f,_iconTransform.DOAnchorPos(ICON_POS_RIGHT,0.1f));
        animationSequence.Insert(0.5f,_iconTransform.DOAnchorPos(Constants.VECTOR3_ZERO,0.1f));
        // The overlay fades back to fully opaque near the end of the 0.6 s shake, so the button
        // ends looking disabled.
        animationSequence.Insert(0.45f,_disabledOverlayCanvasGroup.DOFade(1f,0.1f));
    }
}
