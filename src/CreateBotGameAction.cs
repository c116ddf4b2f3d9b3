/*
 * Creates and saves an instant bot game from string parameters: param1 is the bot profile id,
 * param2 whether to show the game panel, param3 the creation type, param4 the grid type name and
 * param5 whether the same gameboard is reused. Blank parameters keep the defaults set before
 * parsing. Nothing is created when a manager is missing or no profile matches the id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateBotGameAction: GameAction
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
        ActionSequenceManager actionSequence = ActionSequenceManager.Instance;
        ProfileManager profileManager = ProfileManager.profileManager;
        if (actionSequence == null || profileManager == null)
        {
            PSGameUtil.LoggerError("CreateBotGameAction", "GameActionLogic",
                "Unable to execute because actionsequence manager is null");
            return;
        }


        //First param bot profile id
        string botId = param1;
        bool showPanel = true;
        MultiPlayerGame.GameCreationType gameStartType = MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL;
        MultiPlayerGame.GameboardGridType gridType = MultiPlayerGame.GameboardGridType.GbDefault;
        bool isSameGameboard = false;
        // first we check for the second param is it is bot panel or not.
        if (!string.IsNullOrEmpty(param2))
        {
            // bool.TryParse writes false when parsing fails, so text such as "yes" hides the panel
            // instead of keeping the default true.
            bool.TryParse(param2, out showPanel);
        }

        if (!string.IsNullOrEmpty(param3))
        {
            int.TryParse(param3, out var tempRetVal);
            // Only 0 to 2 are cast to the creation type: "5" keeps SELF_STARTED_MANUAL, while
            // unparsable text gets 0 from TryParse and so selects value 0.
            if (tempRetVal >= 0 && tempRetVal <= 2)
            {
                gameStartType = (MultiPlayerGame.GameCreationType) tempRetVal;
            }

        }

        if (!string.IsNullOrEmpty(param4))
        {
            // A failed Enum.TryParse sets gridType to the enum's zero value rather than keeping
            // GbDefault.
            Enum.TryParse<MultiPlayerGame.GameboardGridType>(param4, out gridType);
        }

        if (!string.IsNullOrEmpty(param5))
        {
            bool.TryParse(param5, out isSameGameboard);
        }

        bool showBackButtonForBO3 = true;
        // The back button is hidden only for this exact bot id.
        if ( botId.Equals("%BOT%^1"))
        {
            showBackButtonForBO3 = false;
        }

        if (!string.IsNullOrEmpty(botId))
        {
            ProfileData botProfile = ProfileManager.profileManager.GetProfile(botId);
            if (botProfile != null)
            {
                var networkParams = new object[]{"ftue","ftue",FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(botProfile.RefId)};
                MultiPlayerGame gameInstance =
                    MultiPlayerGame.CreateNewGame(botProfile, MultiPlayerGame.GameType.BOT,
                        MultiPlayerGame.BotGameType.BOT_INSTANT,
                        false, gameStartType, false, false, gridType,isSameGameboard,false,networkParams );
                // The panel and back-button flags are set before SaveAndSyncGame so they are part
                // of the saved game.
                if (gameInstance != null)
                {
                    gameInstance.ShowMPGamePanel = showPanel;
                    gameInstance.ShowBackButton = showBackButtonForBO3;
                    gameInstance.SaveAndSyncGame();
                }
            }
        }
    }
}
