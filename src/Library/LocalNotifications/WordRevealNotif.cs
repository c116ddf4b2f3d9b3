/*
 * Builds a notification that hints a playable word in a multiplayer game against a bot. Initialize
 * scans the games waiting on the player's move, picks a bot game, asks the word dictionary for a
 * prompt, and stores it on that game's current player. CheckRequirementsForNotif runs Initialize,
 * then requires the FTUE step, a game with no turns taken, and a non-empty prompt. The title,
 * extra data and debug check all read the game chosen there.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Linq;

namespace Library.LocalNotifications
{
    public class WordRevealNotif : BaseLocalNotif
    {
        /// <summary>
        /// Set only by Initialize and never cleared, so it keeps an earlier choice if a later scan
        /// finds no bot game.
        /// </summary>
        private MultiPlayerGame selectedGame;
        private const string GAMEID_TEXT = "gameId";

        protected override bool CheckRequirementsForNotif()
        {
            //set opponent and words in current player
            Initialize();
            if (FTUEManager.Instance != null &&
                FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2") &&
                Game.GameInstance != null &&
                Game.GameInstance.TotalTurnCount == 0 &&
                selectedGame != null &&
                !string.IsNullOrEmpty(selectedGame.CurrentPlayer.WordPrompt))
            {
                return true;
            }

            return false;
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 != 0)
            {
                // With any nonzero variant, the prompt word itself becomes the title.
                return selectedGame.CurrentPlayer.WordPrompt;
            }

            return "Let this be between us";
        }

        public override string GetSubTitleText()
        {
            // Any nonzero variant, not just 1, uses the tap-to-reveal text.
            return Experiments.NotificationsOptsV2 == 0 ? "Here's a word you can play!" : "Tap ⬇️ to reveal your word";
        }

        public override int GetNotifId()
        {
            return -14;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.wordReveal;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            // Requires a selected game; the game id travels with the notification under "gameId".
            data.Add(GAMEID_TEXT, selectedGame.GameId);
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            var scheduleTime = DateTime.Now;
            // Local time plus firstNotifInterval seconds.
            scheduleTime = scheduleTime.AddSeconds(RuntimeWrapper.RetentionNotifsIntervals.firstNotifInterval);
            return scheduleTime;
        }

        public override void Initialize()
        {
            var mpGamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
            foreach (var mpGame in mpGamesList)
            {
                // Only bot games are considered.
                if (mpGame.Bot)
                {
                    // With variant 1, bot games are further limited to the one opponent ref id
                    // compared here.
                    if (Experiments.NotificationsOptsV2 == 1 && !mpGame.GetOpponentRefId().Equals("%BOT%^1"))
                    {
                        continue;
                    }
                    // The game is assigned before its prompt is known. If no prompt is found, the
                    // last examined bot game stays selected with its old WordPrompt, and the
                    // requirement check rejects it unless that game already held one.
                    selectedGame = mpGame;
                    // The keys of playerMoves are passed as the word score list for the prompt
                    // lookup.
                    List<int> wordScores = selectedGame.CurrentPlayer.playerMoves.Keys.ToList();
                    var prompt = ClassifiedDictionaryScriptableObject.GetContextualWordPrompt(selectedGame, wordScores);
                    if (!string.IsNullOrEmpty(prompt))
                    {
                        selectedGame.CurrentPlayer.WordPrompt = prompt;
                        // Stops at the first bot game that yields a prompt.
                        break;
                    }
                }
            }
        }

        public override bool ScheduleDebugNotif()
        {
            Initialize();
            // Reports success only when the selected game has a non-empty prompt.
            return selectedGame != null && !string.IsNullOrEmpty(selectedGame.CurrentPlayer.WordPrompt);
        }
    }
}
