/*
 * Shows or hides one named popup as a step in an action sequence, with param1 naming the popup and
 * param2 choosing show or hide. On show, the popup is usually opened through
 * PSScreenManager.ShowPopup and stored in ActionSequenceManager.CurrentlyShownPopupScreen. Later
 * hide actions use that stored reference: they cast it to the type they expect and call that
 * popup's own close method. If the stored popup has a different type, the hide does nothing.
 * Experiments flags choose between older and newer popup classes, so the show and hide branches of
 * a case must agree on which class they use.
 */
using System.Collections;
using WellaLor;
using StateMachine;
using UnityEngine;
using ObsaRioCore;

public class ShowPopupScreenAction : GameAction
{
    private float durationInSecs;

    public const string GAME_START_SCREEN = "GameStartScreen";
    public const string ROUND_MULTIPLIER_POPUP = "RoundMultiplierPopup";
    public const string MORE_GAMES_POPUP = "MoreGamesPopup";
    public const string THINKING_POPUP = "ThinkingPopup";
    public const string GAME_OVER_SCREEN = "GameOverScreen";
    public const string SKIP_TURN_POPUP = "SkipTurnPopup";
    public const string GRATIFICATION_POPUP = "GratificationPopup";
    public const string BINGO_POPUP = "BingoPopup";
    public const string FTUE_COINS_INTRO_POPUP_V2 = "FTUECoinsIntroPopupV2";
    public const string GAMEBOARD_MOTD_COIN_GRANT_POPUP = "GameboardMOTDCoinGrantPopup";
    public const string LEADERBOARD_GAME_OVER_POPUP = "LeaderboardGameOverPopup";
    public const string HOW_TO_PLAY = "HowToPlayMiniPopup";
    public const string PRIVACY_POLICY_POPUP = "PrivacyPolicyPopup";
    public const string DBH_FTUE_STEP_1 = "DBHFtueStep1Popup";
    public const string DBH_FTUE_STEP_2 = "DBHFtueStep2Popup";
    public const string DBH_FTUE_STEP_3 = "DBHFtueStep3Popup";
    public const string DBH_FTUE_STEP_5 = "DBHFtueStep5Popup";
    public const string FTUE_GAME_START_SCREEN = "FtueGameStartScreen";
    public const string SHOW = "show";
    public const string ONBOARDING_FTUE_INSTRUCTIONS_POPUP = "OnboardingFtueInstructionsPopup";
    public const string ONBOARDING_FTUE_COINS_INTRO_POPUP = "FtueCoinsIntroPopup";
    public const string ONBOARDING_FTUE_ROUND_MULTIPLIER_POPUP = "FtueRoundMultiplierPopup";
    public const string ONBOARDING_FTUE_GAME_OVER_SCREEN = "FtueGameOverScreen";
    public const string NO_ADS_PACKAGE_POPUP = "NoAdsPackagePopup";
    public const string NEW_LB_TICKET_GRATIFICATION_POPUP = "LeaderboardTicketGratificationPopup";

    /// <summary>
    /// The popup is opened or closed synchronously, and the action is then marked complete and
    /// reported before its single yield. The sequence therefore moves on at once and does not wait
    /// for the popup to be dismissed.
    /// </summary>
    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        StateMachineManager gameLogic = StateMachineManager.Instance;
        ActionSequenceManager actionManager = ActionSequenceManager.Instance;
        // Every case reads or writes CurrentlyShownPopupScreen on this manager, so nothing runs
        // without it.
        if (actionManager == null)
        {
            PSGameUtil.LoggerError("ShowPopupScreenAction", "GameActionLogic", "Unable to execute because action sequence manager is null");
            return;
        }

        // Only the exact, case-sensitive text "show" means show. Any other param2, including null
        // or "Show", takes the hide branch.
        bool showPopup = param2 == SHOW;
        switch (param1)
        {

            case GAME_START_SCREEN:
            {
                // Both the manager and its current game are checked here because the game is
                // passed to the start screen.
                if (gameLogic == null || gameLogic.CurrentlyPlayedGame == null)
                {
                    PSGameUtil.LoggerError("ShowPopupScreenAction", "GameActionLogic", "Unable to execute because game is null");
                    return;
                }

                MultiPlayerGame game = gameLogic.CurrentlyPlayedGame;
                if (showPopup)
                {
                    // A solo-bot game with SoloOpts set to anything other than 0 gets the series
                    // start screen. Every other game gets the standard GameStartScreen.
                    if (game.GetGameType.Equals(MultiPlayerGame.GameType.SOLO_BOT) && Experiments.SoloOpts != 0)
                    {
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<SoloSeriesGameStartScreen>(game);
                    }
                    else
                    {
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameStartScreen>(game);
                    }
                    
                } else {
                    // The hide only acts when the stored popup can be cast to GameStartScreen; for
                    // any other stored popup nothing is closed.
                    GameStartScreen gameStart = actionManager.CurrentlyShownPopupScreen as GameStartScreen;
                    if (gameStart != null)
                        gameStart.CheckHide();
                }

                break;
            }
            case ROUND_MULTIPLIER_POPUP:
            {
                if (showPopup)
                {
                    // No multiplier popup is shown once the game is over, from round 5 onward, or
                    // when the game says the animation should be skipped. For example, RoundNo 5
                    // returns here without showing anything.
                    if(gameLogic.CurrentlyPlayedGame.GameOver || gameLogic.CurrentlyPlayedGame.RoundNo >= 5 || !gameLogic.CurrentlyPlayedGame.ShouldShowRoundMultiplierAnimation()){
                        
                        return;
                    }
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<RoundMultiplierPopup>(gameLogic.CurrentlyPlayedGame); 
                }

                else
                {
                    // Closing goes through the popup's back-button handler, so it follows the same
                    // path as a hardware back press.
                    RoundMultiplierPopup roundMultiplier = actionManager.CurrentlyShownPopupScreen as RoundMultiplierPopup;
                    if (roundMultiplier != null)
                        roundMultiplier.HardwareBackButtonPressed();
                }

                break;
            }
            case MORE_GAMES_POPUP:
            {
                if (showPopup)
                {
                    // A PopupUi value of 1 or more selects MoreGamesPopupNew; otherwise the older
                    // GameboardMoreGamesPopup is used. Both receive true.
                    if(Experiments.PopupUi>=1)
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<MoreGamesPopupNew>(true);
                    else
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(true);
                }
                    
                else
                {
                    // Hiding takes two attempts. The first closes the stored popup if it has the
                    // matching type. The second closes the top-most base screen if that is a
                    // more-games popup, which also covers an instance that is not the stored
                    // reference.
                    BaseScreen screenToHide = null;
                    if(Experiments.PopupUi==0)
                        screenToHide = actionManager.CurrentlyShownPopupScreen as GameboardMoreGamesPopup;
                    else
                        screenToHide = actionManager.CurrentlyShownPopupScreen as MoreGamesPopupNew;
                    if (screenToHide != null)
                        screenToHide.CheckHide();
                        
                    BaseScreen baseScreen = null;
                    if(Experiments.PopupUi>=1)
                        baseScreen = PSScreenManager.GetTopMostBaseScreen() as MoreGamesPopupNew;
                    else
                        baseScreen = PSScreenManager.GetTopMostBaseScreen() as GameboardMoreGamesPopup;
                    if (baseScreen != null)
                        baseScreen.CheckHide();
                }

                break;
            }
            case THINKING_POPUP:
            {
                // The thinking indicator lives on the game board, not in a popup, so
                // CurrentlyShownPopupScreen is left unchanged. When no board exists, both show and
                // hide are skipped.
                if (gameLogic.MainGameBoard == null) return;
                if (showPopup)
                {
                    // param3 is passed through as the text shown with the indicator; hiding passes
                    // an empty string.
                    gameLogic.MainGameBoard.ShowThinkingUI(true, param3);
                }
                else
                {
                    gameLogic.MainGameBoard.ShowThinkingUI(false, "");
                }

                break;
            }
            case SKIP_TURN_POPUP:
            {
                if (showPopup)
                {
                    // Only the exact text "Opponent" in param3 marks the skip as the opponent's;
                    // any other value is treated as the player's skip.
                    bool isOpponentSkip = param3 == "Opponent";
                    // This uses the same cutoff as the round multiplier: nothing is shown after
                    // game over or from round 5 onward.
                    if(gameLogic.CurrentlyPlayedGame.GameOver || gameLogic.CurrentlyPlayedGame.RoundNo >= 5 )
                    {
                        return;
                    }
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<SkipTurnPopup>(isOpponentSkip);
                }
                else
                {
                    // AutoHidePopup closes the skip popup only when the stored popup is a
                    // SkipTurnPopup.
                    SkipTurnPopup skipTurnPopup = actionManager.CurrentlyShownPopupScreen as SkipTurnPopup;
                    if (skipTurnPopup != null)
                        skipTurnPopup.AutoHidePopup();
                }

                break;
            }
            case GAME_OVER_SCREEN:
            {
                // A missing current game makes both show and hide do nothing.
                MultiPlayerGame game = gameLogic.CurrentlyPlayedGame;
                if (game == null) return;
                if (showPopup)
                {
                    // There are three outcomes. A solo game with SoloOpts 0 gets GameOverScreen
                    // with the game's completion type. A solo game with any other SoloOpts gets
                    // SoloSeriesGameOverScreen. A non-solo game gets GameOverScreenV2.
                    if (game.GetGameType.Equals(MultiPlayerGame.GameType.SOLO_BOT))
                    {
                        if (Experiments.SoloOpts == 0)
                        {
                            actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameOverScreen>(game.DetermineGameCompletionType(), game);
                        }
                        else
                        {
                            actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<SoloSeriesGameOverScreen>(game);
                        }
                    }
                    else
                    {
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameOverScreenV2>(game);
                    }
                }
                else
                {
                    // The hide branch matches on game type. Solo games try GameOverScreen's
                    // CheckHide, and other games use GameOverScreenV2's back-button handler.
                    if (game.GetGameType.Equals(MultiPlayerGame.GameType.SOLO_BOT))
                    {
                        GameOverScreen gameOverScreen = actionManager.CurrentlyShownPopupScreen as GameOverScreen;
                        if (gameOverScreen != null)
                            gameOverScreen.CheckHide();
                    }
                    else
                    {
                        GameOverScreenV2 gameOverScreen = actionManager.CurrentlyShownPopupScreen as GameOverScreenV2;
                        if (gameOverScreen != null)
                            gameOverScreen.HardwareBackButtonPressed();
                    }

                }

                break;
            }
            case GRATIFICATION_POPUP:
            {
                // This popup and the bingo popup below are show-only; a hide request reaches the
                // break and does nothing.
                if (showPopup)
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameboardGratificationPopup>();
                break;
            }
            case BINGO_POPUP:
            {
                if (showPopup)
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameboardBingoPopup>();
                break;
            }


            case FTUE_COINS_INTRO_POPUP_V2:
            {
                // Hiding closes the coins intro through its back-button handler, and only when it
                // is the stored popup.
                if (showPopup)
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FTUECoinsIntroPopupV2>();
                else
                {
                    FTUECoinsIntroPopupV2 s = actionManager.CurrentlyShownPopupScreen as FTUECoinsIntroPopupV2;
                    if (s != null)
                    {
                        s.HardwareBackButtonPressed();
                    }
                }

                break;
            }
            case GAMEBOARD_MOTD_COIN_GRANT_POPUP:
            {
                // The coin-grant popup is show-only; hide requests are ignored.
                if (showPopup)
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<GameboardMOTDCoinGrantPopup>();
                break;
            }
            case HOW_TO_PLAY:
            {
                if (showPopup)
                {
                    // With param3 present, it is parsed as an integer and passed to the popup
                    // together with true. Both "0" and unparsable text such as "abc" become 1. "3"
                    // stays 3, and a negative value such as "-2" is passed unchanged.
                    if (!string.IsNullOrEmpty(param3))
                    {
                        int i = 0;
                        int.TryParse(param3, out i);
                        if (i == 0) i = 1;
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<HowToPlayMiniPopup>(i, true);
                    }
                    else
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
                }
                else
                {
                    HowToPlayMiniPopup howToPlayMiniPopup = actionManager.CurrentlyShownPopupScreen as HowToPlayMiniPopup;
                    if (howToPlayMiniPopup != null)
                        howToPlayMiniPopup.HardwareBackButtonPressed();
                }

                break;
            }
            case PRIVACY_POLICY_POPUP:
            {
                // Showing is delegated to the privacy helper, which decides whether to show the
                // policy. CurrentlyShownPopupScreen is not set here.
                if (showPopup)
                    common_infra.Unity.PSPrivacyHelper.Instance.RecheckAndTriggerPrivacyPolicy();

                else
                {
                    PopupScreen privacyPolicyScreen = actionManager.CurrentlyShownPopupScreen;
                    // The stored popup is closed only if it is a PrivacyPolicyPopupNew.
                    if (privacyPolicyScreen != null && privacyPolicyScreen is PrivacyPolicyPopupNew)
                    {
                        privacyPolicyScreen.CheckHide();
                    }
                }

                break;
            }

            case DBH_FTUE_STEP_1:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<DBHFtueStep1Popup>();
                }
                else
                {
                    // In this FTUE step and the step and start-screen cases that follow, hiding
                    // closes whatever popup is stored, whatever its type, through its back-button
                    // handler.
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) popup.HardwareBackButtonPressed();
                }

                break;
            }
            case DBH_FTUE_STEP_2:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<DBHFtueStep2Popup>();
                }
                else
                {
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) popup.HardwareBackButtonPressed();
                }

                break;
            }
            case DBH_FTUE_STEP_3:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<DBHFtueStep3Popup>();
                }
                else
                {
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) popup.HardwareBackButtonPressed();
                }

                break;
            }
            case DBH_FTUE_STEP_5:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<DBHFtueStep5Popup>();
                }
                else
                {
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) popup.HardwareBackButtonPressed();
                }

                break;
            }
            case FTUE_GAME_START_SCREEN:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FtueGameStartScreen>();
                }
                else
                {
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) popup.HardwareBackButtonPressed();
                }

                break;
            }
            case ONBOARDING_FTUE_INSTRUCTIONS_POPUP:
            {
                if (showPopup)
                {
                    // When an instructions popup is already the stored one, it is re-initialized
                    // with the new param3 and param4 instead of opening a second copy.
                    if (actionManager.CurrentlyShownPopupScreen == null || !(actionManager.CurrentlyShownPopupScreen is OnboardingFtueInstructionsPopup))
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<OnboardingFtueInstructionsPopup>(param3, param4);
                    else
                        (actionManager.CurrentlyShownPopupScreen as OnboardingFtueInstructionsPopup).ReInitialize(param3, param4);
                }
                else
                {
                    PopupScreen popup = actionManager.CurrentlyShownPopupScreen;
                    if (popup != null) {
                        // A param3 of exactly "false" plays the dialogue outro, and only when the
                        // stored popup is an instructions popup. The ?. makes this a no-op for any
                        // other type. Any other param3 hides whatever popup is stored.
                        if (param3 == "false") {
                            (popup as OnboardingFtueInstructionsPopup)?.PlayDialogueOutro();
                        }
                        else {
                            popup.CheckHide();
                        }
                    }
                }

                break;
            }
            case ONBOARDING_FTUE_COINS_INTRO_POPUP:
            {
                if (showPopup)
                {
                    // The onboarding coins intro, the round multiplier popup and the game over
                    // screen below are show-only.
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FtueCoinsIntroPopup>();
                }

                break;
            }
            case ONBOARDING_FTUE_ROUND_MULTIPLIER_POPUP:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FtueRoundMultiplierPopup>();
                }

                break;
            }
            case ONBOARDING_FTUE_GAME_OVER_SCREEN:
            {
                if (showPopup)
                {
                    // An OnBoardingOpts value of 0 keeps the original FTUE game over screen; any
                    // other value uses V2.
                    if (Experiments.OnBoardingOpts == 0)
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FtueGameOverScreen>();
                    else
                        actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<FtueGameOverScreenV2>();
                }

                break;
            }
            case NO_ADS_PACKAGE_POPUP:
            {
                if (showPopup)
                {
                    // The no-ads and leaderboard ticket popups are also show-only; hide requests
                    // are ignored.
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<NoAdsPackagePopup>();
                }

                break;
            }
            
            case NEW_LB_TICKET_GRATIFICATION_POPUP:
            {
                if (showPopup)
                {
                    actionManager.CurrentlyShownPopupScreen = PSScreenManager.ShowPopup<LeaderboardTicketGratificationPopup>();
                }

                break;
            }
        }
    }
}
