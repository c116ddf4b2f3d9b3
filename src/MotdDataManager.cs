using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The match of the day: one suggested opponent, saved in motd.dat. A real player from the
/// best-match list is preferred over a bot; the suggestion is replaced after the refresh time
/// (Runtime.MotdRefreshTime, minutes), whether a game with it has started or not.
/// </summary>
public class MotdDataManager : BaseGameDataManager
{
    public enum MotdType
    {
        NONE,
        REAL_PLAYER,
        BOT
    }

    private const int DEFAULT_REFRESH_MINUTES = 360;

    public static MotdDataManager instance;

    /// <summary>
    /// Raised with the new suggestion whenever one is assigned.
    /// </summary>
    public static Action<Motd> OnNewMotdAssigned;

    private Motd _motd;

    public MotdDataManager(long syncDuration) : base(syncDuration)
    {
        instance = this;
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type);
    }

    // Nothing to fetch from the server: the login sync completes at once.
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    public override JSONObject SaveContent(int index)
    {
        JSONObject obj = base.SaveContent(index);
        if (_motd != null)
        {
            obj.AddField("motd", PSUtil.StringifyInnerJson(new JSONObject(JsonConvert.SerializeObject(_motd))));
        }
        return obj;
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        if (!PSUtil.IsJsonObjectNull(obj) && obj.HasField("motd"))
        {
            string motdJson = PSUtil.DestringifyInnerJsonString(obj.GetField("motd").str);
            if (!string.IsNullOrEmpty(motdJson))
            {
                _motd = JsonConvert.DeserializeObject<Motd>(motdJson);
            }
        }
        base.RestoreContent(obj, index);
    }

    public override JSONObject ResetContent()
    {
        _motd = null;
        return new JSONObject();
    }

    /// <summary>
    /// The current suggestion, assigning a new one when there is none or it is older than the
    /// refresh time. Null when nobody can be suggested.
    /// </summary>
    public Motd GetMotd()
    {
        if (_motd == null || _motd.MotdType == MotdType.NONE || IsMotdExpired(_motd))
        {
            AssignNewMotd();
        }
        return _motd;
    }

    private bool IsMotdExpired(Motd motd)
    {
        int refreshMinutes = Runtime.MotdRefreshTime.control;
        if (refreshMinutes <= 0)
        {
            refreshMinutes = DEFAULT_REFRESH_MINUTES;
        }
        return PSUtil.GetCurrentTimestamp() - motd.MotdLastSync >= refreshMinutes * 60L;
    }

    private void AssignNewMotd()
    {
        Motd motd = null;
        ProfileData realPlayer = FindRealPlayer();
        if (realPlayer != null)
        {
            motd = new Motd(realPlayer.Name, realPlayer.RefId, realPlayer.FbId, MotdType.REAL_PLAYER);
        }
        else
        {
            ProfileData bot = MultiplayerGameDataManager.instance == null ? null : MultiplayerGameDataManager.instance.GetRandomBotToPlay();
            if (bot != null && !HasGameWith(bot.RefId))
            {
                motd = new Motd(bot.Name, bot.RefId, bot.FbId, MotdType.BOT);
            }
        }

        if (motd == null)
        {
            return;
        }
        _motd = motd;
        PSGameUtil.RequestSaveContent(this);
        OnNewMotdAssigned?.Invoke(_motd);
    }

    private ProfileData FindRealPlayer()
    {
        if (RandomPlayersDataManager.instance == null)
        {
            return null;
        }
        List<ProfileData> realPlayers = RandomPlayersDataManager.instance.GetRealPlayersFromBestMatch();
        if (realPlayers == null)
        {
            return null;
        }
        foreach (ProfileData player in realPlayers)
        {
            if (player == null || string.IsNullOrEmpty(player.RefId))
                continue;
            if (_motd != null && player.RefId == _motd.SyncId)
                continue;
            if (!HasGameWith(player.RefId))
                return player;
        }
        return null;
    }

    private static bool HasGameWith(string refId)
    {
        MultiplayerGameDataManager games = MultiplayerGameDataManager.instance;
        return games != null
               && (games.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.YOUR_MOVE, refId)
                   || games.CheckIfGameExistsInMpList(MultiplayerGameDataManager.MpListType.THIER_MOVE, refId));
    }
}
