/*
 * Dictionary tutorial popup that fades in a pulsing hand and a text prompt below a board tile.
 * Showing it raises a static shown event, marks the Dictionary FTUE played, logs a view and
 * schedules an automatic close after seven seconds. Every close, manual or automatic, goes through
 * HardwareBackButtonPressed, which stops the hand tween and the pending close, raises the hide
 * event and then reports the board popup action complete.
 */
using System;
using DG.Tweening;
using StateMachine;
using UnityEngine;
using WellaLor;

public class DictionaryFtuePopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject _textPrompt;
    [SerializeField] private GameObject _hand;
    
    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField] private CanvasGroup _textPromptCanvasGroup;
    [SerializeField] private CanvasGroup _handCanvasGroup;

    private const float FADE_MAX = 1f;
    private const float FADE_DURATION = 0.5f;

    private const float HAND_FINAL_SCALE = 1.2f;
    private const float HAND_SCALE_DURATION = 0.25f;

    private const float OFFSET_POS_HAND = 130f;
    private const float OFFSET_POS_TEXT_PROMPT = 150f;
    
    private Tween handIconScaleTween;

    public static Action OnFtuePopupShown;
    public static Action OnFtuePopupHide;

    private const float POPUP_AUTO_CLOSE_TIME = 7f;

    private static void RaiseOnFtuePopupShown()
    {
        OnFtuePopupShown?.Invoke();
    }

    private static void RaiseOnFtuePopupHide()
    {
        OnFtuePopupHide?.Invoke();
    }
    
    public static bool CheckPopupRequirements()
    {
        return BaseGameboardScreen.CanShowDictionaryFTUE();
    }

    public override void PostShow()
    {
        base.PostShow();
        RaiseOnFtuePopupShown();

        FTUEManager.Instance.SetFTUEPlayed("Dictionary");

        Track.TrackCounter("dialog", "", "", "dictionary_ftue", "view");

        Invoke(nameof(AutoClosePopup), POPUP_AUTO_CLOSE_TIME);
    }

    /// <summary>
    /// The hand is placed on the tile's world position, then moved 130 local units down; the prompt
    /// is centred horizontally 150 below that. For example, a tile at local y 200 puts the hand at
    /// 70 and the prompt at -80.
    /// </summary>
    public void RepositionHandAndTextPrompt(Transform centerBoardTileTransform)
    {
        _hand.transform.position = centerBoardTileTransform.position;

        Vector3 originalPos;

        originalPos = _hand.transform.localPosition;
        _hand.transform.localPosition = new Vector3(originalPos.x, originalPos.y - OFFSET_POS_HAND, 0f);
        _handCanvasGroup.DOFade(FADE_MAX, FADE_DURATION);

        // Yoyos between its current scale and 1.2, 0.25 seconds each way, until killed on close.
        handIconScaleTween = _hand.transform.DOScale(HAND_FINAL_SCALE, HAND_SCALE_DURATION).SetLoops(int.MaxValue, LoopType.Yoyo);

        originalPos = _hand.transform.localPosition;
        _textPromptCanvasGroup.DOFade(FADE_MAX, FADE_DURATION);
        _textPrompt.transform.localPosition = new Vector3(0f, originalPos.y - OFFSET_POS_TEXT_PROMPT, 0f);
    }

    private void AutoClosePopup()
    {
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        if (handIconScaleTween != null)
        {
            handIconScaleTween.Kill();
        }
        
        // Cancels the pending auto-close so a manual close doesn't trigger a second one.
        base.CancelInvoke();
        RaiseOnFtuePopupHide();
        base.HardwareBackButtonPressed();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
    }
}
