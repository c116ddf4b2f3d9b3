/*
 * Shows or hides one of two FTUE game-board screens as an action-sequence step, with param1 naming
 * the screen and param2 "show" choosing show. Before showing, the "gameboardcommon" asset bundle
 * is loaded through WordOnAssetLoader. The screen is then opened with param4 and param3, in that
 * order, and stored in ActionSequenceManager.CurrentlyActiveScreen. A later hide casts that stored
 * screen to the expected type and calls CheckHide, so nothing closes if a different screen is
 * stored. The action completes synchronously and does not wait for the screen.
 */
using System.Collections;
using WellaLor;
using UnityEngine;
using ObsaRioCore;

public class ShowTweenedScreenAction : GameAction
{
    private float durationInSecs;

    public const string FTUE_GAME_BOARD_SCREEN = "GameboardFTUEScreen";
    public const string FTUE_GAMEBOARD_SCREEN_V2 = "GameboardFTUEScreenV2";
    public const string SHOW = "show";

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        ActionSequenceManager actionManager = ActionSequenceManager.Instance;
        if (actionManager == null)
        {
            PSGameUtil.LoggerError("ShowTweenedScreenAction", "GameActionLogic", "Unable to execute because actionsequence manager is null");
            return;
        }

        bool showScreen = param2 == SHOW;
        switch (param1)
        {
            case FTUE_GAME_BOARD_SCREEN:
            {
                if (showScreen)
                {
                    // The asset bundle load comes before ShowScreen, and the V2 case repeats the
                    // same order.
                    WordOnAssetLoader.CheckAndLoadAssetBundle("gameboardcommon");
                    TweenedScreen ftueScreen = PSScreenManager.ShowScreen<GameboardFTUEScreen>(param4, param3);
                    actionManager.CurrentlyActiveScreen = ftueScreen;
                }
                else
                {
                    GameboardFTUEScreen screen = actionManager.CurrentlyActiveScreen as GameboardFTUEScreen;
                    if (screen != null)
                        screen.CheckHide();
                }

                break;
            }
            case FTUE_GAMEBOARD_SCREEN_V2:
            {
                if (showScreen)
                {
                    WordOnAssetLoader.CheckAndLoadAssetBundle("gameboardcommon");
                    // Unlike the first case, the V2 screen is stored directly without an
                    // intermediate variable; the behaviour is the same.
                    actionManager.CurrentlyActiveScreen = PSScreenManager.ShowScreen<GameboardFtueScreenV2>(param4, param3);
                }
                else
                {
                    GameboardFtueScreenV2 screen = actionManager.CurrentlyActiveScreen as GameboardFtueScreenV2;
                    if (screen != null)
                        screen.CheckHide();
                }

                break;
            }
        }
    }
}
