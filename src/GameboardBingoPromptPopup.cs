/*
 * Prompt popup that closes itself three seconds after showing, loads its two sprites from asset
 * bundle references, marks the bingo-prompt FTUE as played and logs a view. Its tap handlers log
 * against the game captured in PostShow, and closing raises the board's popup-complete event.
 */
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;

public class GameboardBingoPromptPopup : PopupScreen
{
    [SerializeField] private WELRERENImage _owlImage;
    [SerializeField] private WELRERENImage _spotlightImage;
    [SerializeField] private AssetBundleReference<Sprite> _owlSpriReference;
    [SerializeField] private AssetBundleReference<Sprite> _spotlightSpriReference;

    private const float POPUP_CLOSE_TIME = 3f;
    private MultiPlayerGame currentGame;
    
    public override void PostShow()
    {
        // Schedules the automatic close POPUP_CLOSE_TIME (3) seconds after the popup is shown.
        Invoke(nameof(HardwareBackButtonPressed), POPUP_CLOSE_TIME);
        _owlImage.sprite = _owlSpriReference.GetAsset();
        _spotlightImage.sprite = _spotlightSpriReference.GetAsset();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Bingo_Prompt");
        // Captured here only, so BingoBarClicked and PopupTapped rely on PostShow having run
        // first.
        currentGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
        Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", 
            "bingo_prompt", "view", "", Game.GameInstance.TotalTurnCount.ToString());
    }

    public static bool CheckPopupRequirements()
    {
        return BaseGameboardScreen.CanShowBingoPromptPopup();
    }

    public void BingoBarClicked()
    {
        // The prompt is hidden before the how-to-play popup opens with 4 as its parameter.
        CheckHide();
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>(4);
        Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", 
            "bingo_prompt", "view", "", Game.GameInstance.TotalTurnCount.ToString());
    }

    public void PopupTapped()
    {
        Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", 
            "bingo_prompt", "click", "", Game.GameInstance.TotalTurnCount.ToString());
    }
    
    public override void HardwareBackButtonPressed()
    {
        // Here the base close runs before the event is raised, the reverse of the options popup.
        base.HardwareBackButtonPressed();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
    }
}
