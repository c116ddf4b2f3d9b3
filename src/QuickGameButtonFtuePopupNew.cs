/*
 * Shows the newer quick game prompt: a spotlight is moved onto the quick game button and the
 * dialogue is placed below it, with no appear animation. The button's position comes from a static
 * delegate another component must subscribe to. Taps are logged up to five times, and dismissal is
 * gated by an experiment flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class QuickGameButtonFtuePopupNew : BaseFtuePopup
{
    [SerializeField] private RectTransform spotlightRectTransform;
    [SerializeField] private CanvasGroup dialogueCanvasGroup;
    [SerializeField] private RectTransform dialogueRectTransform;

    #region Events

    public delegate Vector3 OnQuickGameButtonPositionRequested();

    public static OnQuickGameButtonPositionRequested onQuickGameButtonPositionRequested;

    #endregion

    private const float ANIMATION_START_DELAY = 0.5f;
    private const float ANIMATION_DURATION = 0.25f;
    private const float DIALOGUE_ANIMATION_START_POSITION = 0.15f;
    private const int MAX_TOUCH_TRACKING_COUNT = 5;
    private int _screenTouchTrackCount = 0;

    private static readonly Vector3 SPOTLIGHT_SCALE = new Vector3(4.38f, 2f, 1f);

    /// <summary>
    /// Negative, so the dialogue sits 372 units below the spotlight.
    /// </summary>
    private const float DIALOGUE_Y_OFFSET = -372f;

    public Vector3? RaiseOnQuickGameButtonPositionRequested()
    {
        return onQuickGameButtonPositionRequested?.Invoke();
    }

    public static bool CheckPopupRequirements()
    {
        // Returns true only when the home-screen first-view FTUE has not played and PopupUi is at
        // least 1; the older popup requires PopupUi to be 0, so the two never both qualify.
        if (!(FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW") ||
              Experiments.PopupUi < 1)) return true;
        return false;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        trackO = "game_start_prompt";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // Started by name, so the string must match the coroutine method's name.
        StartCoroutine("PositionSpotlight");
        Track.TrackCounter("dialog", "", "", "game_start_prompt", "view", "", Game.GameInstance.TotalTurnCount.ToString(), "", "");
    }

    private IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();

        // Without a subscriber the nullable is empty and Value throws, leaving the dialogue
        // unpositioned.
        Vector3 quickGamePosition = RaiseOnQuickGameButtonPositionRequested().Value;
        spotlightRectTransform.position = quickGamePosition;
        // Example: a spotlight at anchored y 500 puts the dialogue at y 128, keeping its current
        // x.
        Vector3 dialoguePosition = new Vector3(dialogueRectTransform.anchoredPosition.x, spotlightRectTransform.anchoredPosition.y + DIALOGUE_Y_OFFSET);
        dialogueRectTransform.anchoredPosition = dialoguePosition;
    }

    public void QuickGameButtonClicked()
    {
        CheckHide();
        GameModesSection.RaiseOnQuickGameButtonClicked();
        Track.TrackCounter("dialog", "", "", "game_start_prompt", "random", "", "", "", "");
    }

    /// <summary>
    /// Empty, so the hardware back button leaves the prompt open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    /// <summary>
    /// Logs the first five clicks or taps with their screen position and screen size.
    /// </summary>
    private void Update()
    {
        // Track any tap outside the dialogue
        if (Input.GetMouseButtonDown(0) && _screenTouchTrackCount < MAX_TOUCH_TRACKING_COUNT)
        {
            Vector3 mousePosition = Input.mousePosition;
            string touchPos = mousePosition.x.ToString() + "_" + mousePosition.y.ToString();
            string screenSize = Screen.width.ToString() + "_" + Screen.height.ToString();
            Track.TrackCounter("dialog", "", "", "game_start_prompt", "click", touchPos, screenSize, "", "");

            _screenTouchTrackCount++;
        }
    }

    public override void DismissPopup()
    {
        // With OnBoardingOpts at 0 the prompt can't be dismissed by tapping out.
        if (Experiments.OnBoardingOpts == 0)
        {
            return;
        }

        Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", "", "", "", "");
        CheckHide();
    }
}
