/*
 * Popup whose win and loss buttons set the multiplayer game's simulation type, raise the
 * gameboard's simulate event and close the popup as a back press would.
 */
using WellaLor;

public class GameboardSimulateWinLossPopup : PopupScreen {
    private MultiPlayerGame mpGame;

    public override BaseScreen Initialize(params object[] parameters) {
        if (parameters[0] is MultiPlayerGame) {
            mpGame = (MultiPlayerGame)parameters[0];
        }

        return base.Initialize(parameters);
    }

    public void WinButtonClicked() {
        // The type is set before the event is raised, so listeners see the chosen outcome.
        mpGame.GameSimulationType = MultiPlayerGame.GameSimulationTypeEnum.WIN;
        BaseGameboardScreen.RaiseOnSimulateWinLossEvent();
        HardwareBackButtonPressed();
    }

    public void LossButtonClicked() {
        mpGame.GameSimulationType = MultiPlayerGame.GameSimulationTypeEnum.LOSS;
        BaseGameboardScreen.RaiseOnSimulateWinLossEvent();
        HardwareBackButtonPressed();
    }

    public void CloseButtonClicked() {
        HardwareBackButtonPressed();
    }
}
