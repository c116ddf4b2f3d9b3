/*
 * Animates one checkpoint marker of a solo series track between states, tweening the scales of its
 * inner, outer and outer blue circles with DOTween and recoloring its gradient green.
 * SetCompletedState fills a tick and shrinks the circles, SetActiveLevelState grows them and
 * whitens the label, and a separate blur image can be placed on the marker and scaled up or down.
 * The circle and blur-up sizes come from pairs of values chosen by _isSoloLevelScreen.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;

public class SoloSeriesCheckPoint : MonoBehaviour
{
    [SerializeField] private RectTransform _innerCircleRectTransform;
    [SerializeField] private WELRERENGradient _gradient;
    [SerializeField] private WELRERENText _text;
    [SerializeField] private WELRERENImage _tickImage;
    [SerializeField] private RectTransform _outerCircleRectTransform;
    [SerializeField] private RectTransform _outerBlueCircleRectTransform;
    /// <summary>
    /// Picks the larger size set in the properties below when true; for example the active inner
    /// circle scales to 0.735 instead of 0.468.
    /// </summary>
    [SerializeField] private bool _isSoloLevelScreen;
    
    private const float FADE_MAX = 1f;
    private const float DELAY_1 = 0.3f;
    /// <summary>
    /// Unlike the other sizes, this target does not depend on _isSoloLevelScreen.
    /// </summary>
    private float BLUR_CIRCLE_SCALED_DOWN = 1.4f;

    private float INNER_CIRCLE_SCALED_DOWN { get => _isSoloLevelScreen ? 0.585f : 0.28f;}
    private float INNER_CIRCLE_SCALED_UP { get => _isSoloLevelScreen ? 0.735f : 0.468f;}
    private float OUTER_CIRCLE_SCALED_DOWN { get => _isSoloLevelScreen ? 0.78f : 0.39f;}
    private float OUTER_CIRCLE_SCALED_UP { get => _isSoloLevelScreen ? 1.09f : 0.625f;}
    /// <summary>
    /// Outside the solo level screen both blue circle values are equal, so that circle keeps its
    /// size across state changes.
    /// </summary>
    private float OUTER_BLUE_CIRCLE_SCALED_DOWN { get => _isSoloLevelScreen ? 0.9f : 0.8717949f ;}
    private float OUTER_BLUE_CIRCLE_SCALED_UP { get => _isSoloLevelScreen ? 0.826f : 0.8717949f ;}
    private float BLUR_CIRCLE_SCALED_UP { get => _isSoloLevelScreen ? 1.71f : 0.935f; }

    private Color32 GREEN_COLOR_GRADIENT_TOP = new Color32(111, 252, 164, 255);
    private Color32 GREEN_COLOR_GRADIENT_BOTTOM = new Color32(35, 215, 118, 255);

    /// <summary>
    /// The tick stays hidden until SetCompletedState.
    /// </summary>
    private void Awake()
    {
        _tickImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// With animation, the tick fills from 0 to 1 over 0.3 s and the circles shrink over the next
    /// 0.3 s; without it, the final scales and a full tick are set at once. The label is hidden in
    /// both cases.
    /// </summary>
    public void SetCompletedState(bool withAnimation)
    {
        _tickImage.gameObject.SetActive(true);
        _tickImage.fillAmount = 0f;
        _text.gameObject.SetActive(false);
        _gradient.color1 = GREEN_COLOR_GRADIENT_TOP;
        _gradient.color2 = GREEN_COLOR_GRADIENT_BOTTOM;
        if (withAnimation)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Insert(0f, _tickImage.DOFillAmount(FADE_MAX, DELAY_1));
            sequence.InsertCallback(DELAY_1, () =>
            {
                _innerCircleRectTransform.DOScale(new Vector3(INNER_CIRCLE_SCALED_DOWN, INNER_CIRCLE_SCALED_DOWN, 1), DELAY_1);
                _outerCircleRectTransform.DOScale(new Vector3(OUTER_CIRCLE_SCALED_DOWN, OUTER_CIRCLE_SCALED_DOWN, 1), DELAY_1);
                _outerBlueCircleRectTransform.DOScale(new Vector3(OUTER_BLUE_CIRCLE_SCALED_DOWN, OUTER_BLUE_CIRCLE_SCALED_DOWN, 1), DELAY_1);
            });
        }
        else
        {
            _innerCircleRectTransform.localScale = new Vector3(INNER_CIRCLE_SCALED_DOWN, INNER_CIRCLE_SCALED_DOWN, 1);
            _outerCircleRectTransform.localScale = new Vector3(OUTER_CIRCLE_SCALED_DOWN, OUTER_CIRCLE_SCALED_DOWN, 1);
            _outerBlueCircleRectTransform.localScale = new Vector3(OUTER_BLUE_CIRCLE_SCALED_DOWN, OUTER_BLUE_CIRCLE_SCALED_DOWN, 1);
            _tickImage.fillAmount = FADE_MAX;
        }
    }

    /// <summary>
    /// Grows the circles to the scaled-up sizes and turns the label white at 0.3 s, when the scale
    /// tweens end; tick and label visibility are not changed here.
    /// </summary>
    public void SetActiveLevelState(bool withAnimation)
    {
        _gradient.color1 = GREEN_COLOR_GRADIENT_TOP;
        _gradient.color2 = GREEN_COLOR_GRADIENT_BOTTOM;
        if (withAnimation)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.InsertCallback(0f, () =>
            {
                _innerCircleRectTransform.DOScale(new Vector3(INNER_CIRCLE_SCALED_UP, INNER_CIRCLE_SCALED_UP, 1), DELAY_1);
                _outerCircleRectTransform.DOScale(new Vector3(OUTER_CIRCLE_SCALED_UP, OUTER_CIRCLE_SCALED_UP, 1), DELAY_1);
                _outerBlueCircleRectTransform.DOScale(new Vector3(OUTER_BLUE_CIRCLE_SCALED_UP, OUTER_BLUE_CIRCLE_SCALED_UP, 1), DELAY_1);
            });
            sequence.InsertCallback(DELAY_1, () => _text.color = Color.white);
        }
        else
        {
            _innerCircleRectTransform.localScale = new Vector3(INNER_CIRCLE_SCALED_UP, INNER_CIRCLE_SCALED_UP, 1);
            _text.color =  Color.white;
            _outerCircleRectTransform.localScale = new Vector3(OUTER_CIRCLE_SCALED_UP, OUTER_CIRCLE_SCALED_UP, 1);
            _outerBlueCircleRectTransform.localScale = new Vector3(OUTER_BLUE_CIRCLE_SCALED_UP, OUTER_BLUE_CIRCLE_SCALED_UP, 1);
        }
    }

    /// <summary>
    /// Scales the given blur image to 1.4 over 0.3 s and deactivates it at 0.32 s, just after the
    /// tween finishes.
    /// </summary>
    public void PlayBlurScaleDownEffect(RectTransform rectTransform)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(  0f, rectTransform.DOScale(new Vector3(BLUR_CIRCLE_SCALED_DOWN, BLUR_CIRCLE_SCALED_DOWN, 1), DELAY_1));
        sequence.InsertCallback(0.32f, ()=> rectTransform.gameObject.SetActive(false));
    }

    /// <summary>
    /// Activates the blur image and moves it onto this marker's outer circle in world space before
    /// scaling it up.
    /// </summary>
    public void SetupBlurEffect(RectTransform rectTransform, bool withAnimation)
    {
        rectTransform.gameObject.SetActive(true);
        rectTransform.position = _outerCircleRectTransform.position;
        if (withAnimation)
        {
            rectTransform.DOScale(new Vector3(BLUR_CIRCLE_SCALED_UP, BLUR_CIRCLE_SCALED_UP, 1), DELAY_1);
        }
        else
        {
            rectTransform.localScale = new Vector3(BLUR_CIRCLE_SCALED_UP, BLUR_CIRCLE_SCALED_UP, 1);
        }
    }

    /// <summary>
    /// Hides the outer circle as well as this object, so reactivating the object alone leaves the
    /// outer circle hidden.
    /// </summary>
    public void DisableCheckPoint()
    {
        _outerCircleRectTransform.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
