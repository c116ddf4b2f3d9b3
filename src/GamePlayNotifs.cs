/// <summary>
/// Holds the JSON key names that BotTurnNotif writes into the extra data of its notifications.
/// </summary>
public class GamePlayNotifs
{
    public const string WORD_PLAYED_KEY = "wordPlayed";

    public const string WORD_SCORE_KEY = "wordScore";

    public const string GAMEID_TEXT = "gameId";

    public const string REFID_KEY = "refId";

    public const string NAME_KEY = "name";

    public const string BOT_PIC_KEY = "botPic";
}
