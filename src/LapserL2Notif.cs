/*
 * Builds a lapsed-player notification that shows the current player's tile rack from one
 * multiplayer game. CheckRequirementsForNotif fetches that game through Initialize and allows the
 * notification only when a game exists. The subtitle and payload then read the stored game, so
 * they depend on that check, or on Initialize, having run first; before that, _game is null.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

public class LapserL2Notif : BaseLocalNotif
{
    private MultiPlayerGame _game;

    private const string TILE_RACK_KEY = "tileRack";
    private const string GAMEID_TEXT = "gameId";

    protected override bool CheckRequirementsForNotif()
    {
        // The game is fetched again on every check, so if no game is available any more, the
        // notification is turned off.
        Initialize();
        return _game != null;
    }

    public override string GetTitleText()
    {
        return "Can you make a word with these Tiles?";
    }

    public override string GetSubTitleText()
    {
        // The rack is uppercased only for display; the payload below keeps the rack exactly as
        // stored.
        return _game.CurrentPlayer.Rack.ToUpper();
    }

    public override int GetNotifId()
    {
        return -21;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL2;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override  JObject GetExtraData()
    {
        JObject data = new JObject();
        data.Add("notifType", GetLocalNotifType().ToString());
        data.Add(TILE_RACK_KEY, _game.CurrentPlayer.Rack);
        data.Add(GAMEID_TEXT, _game.GameId);
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 2);
    }

    public override void Initialize()
    {
        _game = MultiplayerGameDataManager.instance.GetMpGameForD0ReminderAndLapserNotif();
    }

    /// <summary>
    /// Debug scheduling runs the same game lookup, so it succeeds only when a game is found.
    /// </summary>
    public override bool ScheduleDebugNotif()
    {
        return CheckRequirementsForNotif();
    }
}
