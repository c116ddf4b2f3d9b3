/*
 * Drives one level marker on the solo-series progress bar. Init sets a static look: either the
 * level number on the normal gradient, or a tick on the completed gradient. PlayEnableAnimation
 * turns a marker to its completed look with a fading-in tick and a circle that grows and fades.
 * The marker also exposes the RectTransform where a profile frame should end up.
 */
using System.Collections;
using Base.Scripts;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SoloSeriesProgressBarIndicator : MonoBehaviour
{
  private const float TICK_IMAGE_FILL_TIME = 0.2f;
  
  private const float ANIM_CIRCLE_SCALE                  = 1.5f;
  private const float ANIM_CIRCLE_SCALE_FADE_OUT_TIME = 0.2f;
  
  [Header("GAMEOBJECT REFERENCES"), Space(20),
   SerializeField] private WELRERENText _levelNoText;
  [SerializeField] private GameObject _tickImage;
  [SerializeField] private WELRERENGradient _welreRenGradient;
  [SerializeField] private RectTransform _profileFrameFinalPosRectTransform;
  [SerializeField] private GameObject _animationCircle;

  [SerializeField] private UIGradientColor _normalLevelColor;
  [SerializeField] private UIGradientColor _levelCompletedColor;
  
  public RectTransform ProfileFrameFinalPosRectTransform => _profileFrameFinalPosRectTransform;


  public void Init(int levelNo, bool levelCompleted = false)
  {
    // The tick and the number are shown exclusively; the number text is written only for levels
    // that are not completed.
    _tickImage.SetActive(levelCompleted);
    _levelNoText.gameObject.SetActive(!levelCompleted);

    if (!levelCompleted)
    {
      _levelNoText.text = levelNo.ToString();
      _welreRenGradient.color1 = _normalLevelColor.colorTop;
      _welreRenGradient.color2 = _normalLevelColor.colorBottom;
    }
    else
    {
      _welreRenGradient.color1 = _levelCompletedColor.colorTop;
      _welreRenGradient.color2 = _levelCompletedColor.colorBottom;
    }
  }

  public IEnumerator PlayEnableAnimation()
  {
    _levelNoText.gameObject.SetActive(false);
    _welreRenGradient.color1 = _levelCompletedColor.colorTop;
    _welreRenGradient.color2 = _levelCompletedColor.colorBottom;

    var tickImageComponent = _tickImage.GetComponent<Image>();
    // The target is taken from the circle's current scale, so a scale of 1 grows to 1.5.
    var newAnimCircleScale = _animationCircle.transform.localScale * ANIM_CIRCLE_SCALE;
    _animationCircle.SetActive(true);
    // Tick alpha is zeroed before the tick is activated, so it fades in over 0.2 seconds instead
    // of popping in.
    tickImageComponent.DOFade(0f, 0f);
    _tickImage.SetActive(true);
    tickImageComponent.DOFade(1f, TICK_IMAGE_FILL_TIME);
    
    _animationCircle.transform.DOScale(newAnimCircleScale, ANIM_CIRCLE_SCALE_FADE_OUT_TIME);
    // The circle is hidden again once its 0.2-second fade completes.
    _animationCircle.GetComponent<Image>().DOFade(0f, ANIM_CIRCLE_SCALE_FADE_OUT_TIME).OnComplete(() =>
    {
      _animationCircle.SetActive(false);
      
    });
    
    // The coroutine yields a single end-of-frame and then ends, so a caller waiting on it does not
    // wait for the 0.2-second tweens to finish.
    yield return new WaitForEndOfFrame();
  }
}
