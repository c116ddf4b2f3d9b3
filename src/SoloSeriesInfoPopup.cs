/*
 * Popup that only supplies its own show and hide animations, passing its panel and overlay to
 * AnimationManager's slide-up helpers.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;


public class SoloSeriesInfoPopup : PopupScreen
{

  [Header("ANIMATION REFERENCES"), Space(20),
   SerializeField] private GameObject panel;
  [SerializeField] private WELRERENImage  backgroundOverlay;

  public override void IntroAnimation()
  {
    AnimationManager.instance.AnimateSlideupPopupNew(panel, backgroundOverlay);
  }

  public override void OutroAnimation(Action outroCallback)
  {
    // outroCallback may be null and runs only after the close tween completes.
    AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundOverlay).OnComplete(() =>
    {
      outroCallback?.Invoke();
    });
  }
}
