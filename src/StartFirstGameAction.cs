/*
 * Starts the first game through UIController, then marks three FTUE keys as played so that
 * tutorial state records them. The action completes immediately.
 */
using System.Collections;

public class StartFirstGameAction : GameAction
{
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        UIController.instance.StartFirstGame();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_Start_First_Game");
        FTUEManager.Instance.SetFTUEPlayed("OnboardingFtue");
        FTUEManager.Instance.SetFTUEPlayed("FTUE_HowToPlay");
    }
}
