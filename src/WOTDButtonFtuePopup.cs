/*
 * Shows a one-time tutorial popup that spotlights a button, when the experiment flag is 1, the
 * feature is unlocked and the tutorial key is not yet recorded. After showing, a coroutine moves
 * the spotlight to a position that a static delegate supplies and places the dialog above it. The
 * popup logs a view and marks itself played. Its button closes it and opens WotdGameboardPopup.
 */
using UnityEngine;

public class WOTDButtonFtuePopup : BaseFtuePopup
{
    public delegate Vector3 OnWOTDButtonPositionRequested();

    public static OnWOTDButtonPositionRequested onWOTDButtonPositionRequested;

    public Vector3? RaiseOnWOTDButtonPositionRequested()
    {
        // Returns null when no handler is subscribed. With several subscribers, the last handler's
        // value is returned.
        return onWOTDButtonPositionRequested?.Invoke();
    }
    
    public static bool CheckPopupRequirements()
    {
        return Experiments.Wotd == 1 && WotdDataManager.instance.IsWotdFeatureUnlocked(false) && !FTUEManager.Instance.isFTUEPlayed("Ftue_WOTD_Button");        
    }

    public override void PostShow()
    {
        StartCoroutine("PositionSpotlight");

        Track.TrackCounter("dialog", "", "", "game_start_prompt", "view", "", Game.GameInstance.TotalTurnCount.ToString(), "", "");
        // Once this key is set, CheckPopupRequirements returns false, so the popup appears at most
        // once per stored tutorial state.
        FTUEManager.Instance.SetFTUEPlayed("Ftue_WOTD_Button");
    }

    System.Collections.IEnumerator PositionSpotlight()
    {
        yield return new WaitForEndOfFrame();

        // A handler must be subscribed by this frame, because calling .Value on a null result
        // throws.
        Vector3 quickGamePosition = RaiseOnWOTDButtonPositionRequested().Value;
        spotLightRect.position = quickGamePosition;
        // Keeps the popup's own x and sets its y 375 units above the spotlight's anchored y.
        Vector3 dialoguePosition = new Vector3(popupRect.anchoredPosition.x, spotLightRect.anchoredPosition.y + 375);
        popupRect.anchoredPosition = dialoguePosition;
    }

    public void WotdGameboardButtonClicked()
    {
        // Closes this popup first, then opens the gameboard popup.
        HardwareBackButtonPressed();

        PSScreenManager.ShowPopup<WotdGameboardPopup>();
    }

    public override void DismissPopup()
    {
        Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", "", "", "", "");
        HardwareBackButtonPressed();
    }
}
