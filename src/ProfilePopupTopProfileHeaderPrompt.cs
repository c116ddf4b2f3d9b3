/*
 * Shows a short prompt that copies its position and anchors from a RectTransform passed to
 * Initialize and marks its FTUE flag so it is not offered again. It closes itself after 5 seconds
 * or when the player dismisses it, and tracks which of the two happened.
 */
using WellaLor;
using UnityEngine;

public class ProfilePopupTopProfileHeaderPrompt : PopupScreen
{
    [SerializeField] RectTransform contentRectTransform;

    [SerializeField] RectTransform pointerRectTransform;

    RectTransform _profilePopupPromptRT;

    const float TIME_TO_CLOSE_PROMPT = 5f;

    static readonly Vector2 POINTER_POSITION = new Vector2(-175, 0);

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a RectTransform, or the cast throws. It is stored here because
        // PostShow reads it.
        _profilePopupPromptRT = (RectTransform)parameters[0];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // Marked as soon as the prompt shows; EditProfilePopupV2 checks this flag when it closes.
        FTUEManager.Instance.SetFTUEPlayed("homeScreenProfileIntroToaster");
        InitUiPosition();
        Invoke(nameof(AutoClosePrompt), TIME_TO_CLOSE_PROMPT);
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_intro_toaster", "view", string.Empty, string.Empty, string.Empty, string.Empty);
        base.PostShow();
    }

    void InitUiPosition()
    {
        contentRectTransform.anchoredPosition = _profilePopupPromptRT.anchoredPosition;
        contentRectTransform.anchorMax = _profilePopupPromptRT.anchorMax;
        contentRectTransform.anchorMin = _profilePopupPromptRT.anchorMin;
        pointerRectTransform.anchoredPosition = Vector2.zero;
    }

    public void ClosePrompt()
    {
        // Cancelling the pending auto-close stops a second close call and a duplicate
        // auto_dismissed event.
        CancelInvoke(nameof(AutoClosePrompt));
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_intro_toaster", "close", "user_dismissed", string.Empty, string.Empty, string.Empty);
        HardwareBackButtonPressed();
    }

    public void AutoClosePrompt()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_intro_toaster", "close", "auto_dismissed", string.Empty, string.Empty, string.Empty);
        HardwareBackButtonPressed();
    }
}
