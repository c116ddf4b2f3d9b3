/*
 * Advances the FTUE on the DailyBingoHuntFtueManager to the step named in param1, passing param2
 * to steps 1 and 2; other values do nothing, and the action completes right after the call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DBHFtueAction : GameAction
{
    public override IEnumerator GameActionLogicEnumerator()
    {
        this.GameActionLogic();
        this.isCompleted = true;
        this.OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        switch (param1)
        {
            case "1":
                DailyBingoHuntFtueManager.Instance.FtueStep1(param2);
                break;
            case "2":
                DailyBingoHuntFtueManager.Instance.FtueStep2(param2);
                break;
            case "3":
                DailyBingoHuntFtueManager.Instance.FtueStep3();
                break;
        }
    }
}
