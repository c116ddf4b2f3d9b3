/*
 * Shows a first-time prompt that spotlights the quick game button and animates a dialogue into
 * view. The button's position comes from a static delegate another component must subscribe to
 * before the popup is shown. Taps anywhere on screen are logged up to five times, and closing
 * depends on an experiment flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class QuickGameButtonFtuePopup : PopupScreen
{
    [SerializeField] private RectTransform spotlightRectTransform;
    [SerializeField] private CanvasGroup dialogueCanvasGroup;
    [SerializeField] private RectTransform dialogueRectTransform;

    #region Events

    public delegate Vector3 OnQuickGameButtonPositionRequested();

    /// <summary>
    /// Must have a subscriber when PositionSpotlight runs, since that coroutine reads the result's
    /// Value.
    /// </summary>
    public static OnQuickGameButtonPositionRequested onQuickGameButtonPositionRequested;

    #endregion

    private const float ANIMATION_START_DELAY = 0.5f;
    private const float ANIMATION_DURATION = 0.25f;
    private const float DIALOGUE_ANIMATION_START_POSITION = 0.15f;
    private const int MAX_TOUCH_TRACKING_COUNT = 5;
    private int _screenTouchTrackCount = 0;

    private static readonly Vector3 SPOTLIGHT_SCALE = new Vector3(4.38f, 2f, 1f);

    private const float DIALOGUE_Y_OFFSET = 200f;

    public Vector3? RaiseOnQuickGameButtonPositionRequested()
    {
        return onQuickGameButtonPositionRequested?.Invoke();
    }

    /// <summary>
    /// Returns true only when the home-screen first-view FTUE has not played and PopupUi is 0.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        if (!(FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW") ||
              Experiments.PopupUi != 0)) return true;
        return false;
    }

    public override void PostShow()
    {
        // Started by name, so renaming the coroutine method breaks this call silently.
        StartCoroutine("PositionSpotlight");
        Track.TrackCounter("dialog", "", "", "game_start_prompt", "view", "", Game.GameInstance.TotalTurnCount.ToString(), "", "");
    }

    private IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();

        // With no subscriber the nullable has no value and Value throws InvalidOperationException,
        // ending the coroutine before the animation plays.
        Vector3 quickGamePosition = RaiseOnQuickGameButtonPositionRequested().Value;
        spotlightRectTransform.position = quickGamePosition;

        PlayAppearAnimation();
    }

    private void PlayAppearAnimation()
    {
        // OnStart hides the spotlight and dialogue, then the spotlight grows to SPOTLIGHT_SCALE
        // over 0.25 s while the dialogue scales and fades in from 0.15 s, overlapping the
        // spotlight's growth.
        Sequence sequence = DOTween.Sequence();

        sequence.OnStart(delegate
        {
            spotlightRectTransform.localScale = Vector3.zero;
            dialogueRectTransform.localScale = Vector3.zero;
            dialogueCanvasGroup.alpha = 0f;
        });

        // Adds a half-second pause at the start of the sequence.
        sequence.PrependInterval(ANIMATION_START_DELAY);

        sequence.Insert(0f, spotlightRectTransform.DOScale(SPOTLIGHT_SCALE, ANIMATION_DURATION));
        sequence.Insert(DIALOGUE_ANIMATION_START_POSITION, dialogueRectTransform.DOScale(Vector3.one, ANIMATION_DURATION));
        sequence.Insert(DIALOGUE_ANIMATION_START_POSITION, dialogueCanvasGroup.DOFade(1f, ANIMATION_DURATION));
    }

    public void QuickGameButtonClicked()
    {
        CheckHide();
        GameModesSection.RaiseOnQuickGameButtonClicked();
        Track.TrackCounter("dialog", "", "", "game_start_prompt", "random", "", "", "", "");
    }

    /// <summary>
    /// Each left click or tap is tracked with its screen position and the screen size until the
    /// count reaches 5 for this instance.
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

    /// <summary>
    /// When OnBoardingOpts is 0 a tap-out does nothing, so the prompt stays until the quick game
    /// button is used.
    /// </summary>
    public void ClosePopup()
    {
        if (Experiments.OnBoardingOpts == 0)
        {
            return;
        }

        Track.TrackCounter("dialog", "", "", "game_start_prompt", "tap_out_close", "", "", "", "");
        CheckHide();
    }

    /// <summary>
    /// Left empty so the hardware back button can't dismiss the prompt.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
