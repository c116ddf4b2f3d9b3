/*
 * Builds a JSON payload for a multiplayer turn notification, filled from the game's current player
 * and their last move. The constructor fills fields only for the two turn types when sendNotif is
 * true. Otherwise every field keeps its empty default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class MultiPlayerGamePushNotifMeta
{
    /// <summary>
    /// Message templates keep the %NAME% placeholder unreplaced here.
    /// </summary>
    private static readonly Dictionary<MultiPlayerGamePushNotifType, string> NOTIF_TEXTS = new()
    {
        { MultiPlayerGamePushNotifType.laggingTurnNotif, "Your move with %NAME%" },
        { MultiPlayerGamePushNotifType.leadingTurnNotif, "%NAME% is waiting for your move" },
    };

    /// <summary>
    /// JsonProperty makes these private fields serialize under the given names.
    /// </summary>
    [JsonProperty("notifType")] private string _notifType = "";
    [JsonProperty("senderSyncId")] private string _senderSyncId = "";
    [JsonProperty("senderName")] private string _senderName = "";
    [JsonProperty("sendSilent")] private bool _sendSilent = false;
    [JsonProperty("gameToLaunch")] private string _gameToLaunch = "";
    [JsonProperty("wordPlayed")] private string _wordPlayed = "";
    [JsonProperty("wordScore")] private string _wordScore = "";
    [JsonProperty("roundNumber")] private string _roundNumber = "";
    [JsonProperty("senderRoundNumber")] private string _senderPlayerRoundNumber = "";
    [JsonProperty("message")] private string _message = "";

    public string Message => _message;

    public MultiPlayerGamePushNotifMeta(MultiPlayerGamePushNotifType notifType, MultiPlayerGame game, bool sendSilent, bool sendNotif)
    {
        // Any other type, or sendNotif false, leaves every field at its default.
        if ((notifType == MultiPlayerGamePushNotifType.laggingTurnNotif ||
            notifType == MultiPlayerGamePushNotifType.leadingTurnNotif) && sendNotif)
        {
            _notifType = notifType.ToString();
            _senderSyncId = game.CurrentPlayer.PlayerId;
            _senderName = game.CurrentPlayer.PlayerName;
            _gameToLaunch = game.GameId;
            _wordPlayed = game.CurrentPlayer.LastPlayedMove.LastWordPlayed;
                                  
            // -1 marks no row, so _wordScore stays "". Otherwise row 3, for example, reads
            // playerScores[3].
            if (game.CurrentPlayer.LastPlayedMove.LastRowPlayed != -1)
            {
                _wordScore = game.CurrentPlayer.playerScores[game.CurrentPlayer.LastPlayedMove.LastRowPlayed];
            }

            // Both round numbers are stored as text.
            _roundNumber = game.RoundNo.ToString();
            _senderPlayerRoundNumber = game.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString();
            // The guard above ensures this key exists in NOTIF_TEXTS.
            _message = NOTIF_TEXTS[notifType];
            _sendSilent = sendSilent;
        }
    }
}
