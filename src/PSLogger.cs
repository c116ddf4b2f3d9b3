/*
 * Logs to the Unity console with a colored tag prefix. Each of the three public methods picks a
 * color and a Unity log level, and GetString builds the color, tag name, closing tag, separator
 * and message in one shared StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PSLogger
{
    //Feature wise to mantain them as tags
    public const int TAG_WORD_WARS = -1;
    public const int TAG_FTUE = 0;
    public const int TAG_NEW_LAYOUT = 1;
    public const int TAG_RESP_TIME_TRAINING = 2;
    public const int TAG_IN_GAME_NOTIF = 3;
    public const int TAG_SEGMENTATION = 4;
    public const int TAG_MOPUB = 5;
    public const int TAG_BROADCAST = 6;
    public const int TAG_PLAYER_LEVELS = 7;
    public const int TAG_CHAT = 8;
    public const int TAG_WEEKLY_QUESTS = 9;
    public const int TAG_QUEST_CENTER = 10;
    public const int TAG_LEADERBOARD = 11;
    public const int TAG_KEYBOARD = 12;
    public const int TAG_OPENGAMES = 13;
    public const int TAG_STORE_SCREEN_V2 = 14;
    public const int TAG_PROFILE = 15;
    public const int TAG_W2E_TILE_RACK = 16;

    /// <summary>
    /// Shared by all calls and cleared on each use; the builder itself is passed to Debug, which
    /// turns it into text.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Display names by tag. Tag -1 has no entry, and GetString writes a fixed prefix for it; any
    /// other tag missing here makes GetString throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, string> featureList = new Dictionary<int, string>
    {
        {TAG_FTUE, "FTUE"},
        {TAG_NEW_LAYOUT, "NEW_LAYOUT"},
        {TAG_RESP_TIME_TRAINING, "RESPONSE_TIME_TRAINING"},
        {TAG_IN_GAME_NOTIF, "IN_GAME_NOTIF"},
        {TAG_SEGMENTATION, "SEGMENTATION"},
        {TAG_MOPUB, "MOPUB"},
        {TAG_BROADCAST, "BROADCAST"},
        {TAG_PLAYER_LEVELS, "PLAYER_LEVELS"},
        {TAG_CHAT, "CHAT"},
        {TAG_WEEKLY_QUESTS, "WEEKLY QUESTS"},
        { TAG_QUEST_CENTER , "QUEST CENTER"},
        { TAG_LEADERBOARD , "LEADERBOARD"},
        { TAG_KEYBOARD , "KEYBOARD"},
        { TAG_OPENGAMES, "OPEN GAMES"},
        { TAG_STORE_SCREEN_V2, "STORE SCREEN V2"},
        { TAG_PROFILE , "PROFILE"},
        { TAG_W2E_TILE_RACK , "W2E_TILE_RACK"},
    };

    public static void LogError( int TAG = TAG_WORD_WARS,  string MESSAGE = "")
    {
        Debug.LogError(GetString(TAG, MESSAGE, "<color=#FF0000>"));
    }

    public static void LogWarning(int TAG = TAG_WORD_WARS, string MESSAGE = "")
    {
        Debug.LogWarning(GetString(TAG, MESSAGE, "<color=#FFFF00>"));
    }

    public static void Log(int TAG = TAG_WORD_WARS, string MESSAGE = "")
    {
        Debug.Log(GetString(TAG, MESSAGE, "<color=#000000>"));
    }

    private static StringBuilder GetString(int TAG = TAG_WORD_WARS, string MESSAGE = "", string COLOR_CODE = "")
    {
        // Example: Log(TAG_CHAT, "hi") yields <color=#000000>CHAT</color> : hi, which the console
        // shows in black when it renders rich text.
        sb.Length = 0;
        sb.Append(COLOR_CODE);
        if (TAG == TAG_WORD_WARS)
        {
            sb.Append("WordWars-");
        }
        else
        {
            sb.Append(featureList[TAG]);
        }
        sb.Append("</color>");
        sb.Append(" : ");
        sb.Append(MESSAGE);

        return sb;
    }
}
