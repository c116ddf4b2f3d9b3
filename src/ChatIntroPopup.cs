/*
 * Intro popup for chat: a static check decides whether it may show, showing it marks the chat FTUE
 * played and logs a view, and closing raises a static event.
 */
using System;

public class ChatIntroPopup : WellaLor.PopupScreen
{
    public static Action OnPopupClosed;

    public static void RaiseOnPopupClosed()
    {
        OnPopupClosed?.Invoke();
    }

    public static bool CheckPopupRequirements()
    {
        // Fails when no chat controller exists, when the onboarding experiment is nonzero, or when
        // the controller rejects the current game.
        if (ChatUIController.instance == null || Experiments.OnboardingChanges != 0 ||
            !ChatUIController.instance.CanShowChatIntroPopup(StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame)) return false;

        return true;
    }

    public override void PostShow()
    {
        base.PostShow();
        
        //Incrementing ftue played so that it doesn't show twice
        FTUEManager.Instance.SetFTUEPlayed("Chat");

        SendTracking("view");
    }

    private void SendTracking(string track_f = "")
    {
        Track.TrackCounter("dialog", "", "", "chat_intro", track_f, "game", "", "", "");
    }

    public void AwesomeButtonClicked()
    {
        SendTracking("awesome");
        SoundController.instance.PlayTapSound();
        // Closes through the back-button path, so this button also raises OnPopupClosed.
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        RaiseOnPopupClosed();
        base.HardwareBackButtonPressed();
    }
}
