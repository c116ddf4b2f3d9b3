/*
 * Records which first-time-user sequences the player has seen, in a name-to-bool map held by a
 * lazily created singleton. SetFTUEPlayed marks a name and then requests a server sync and a save
 * of the Game instance captured in the constructor. EncodeFTUESeenData and DecodeFTUESeen turn the
 * seen names into a ':'-separated string and back for that save.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class FTUEManager
{
    private static FTUEManager instance;
    public Dictionary<string, bool> FtueSeen;
    public const string FTUE_SEEN = "ftue";

    /// <summary>
    /// Names of the FTUE action sequences; a sequence's name is also its key in FtueSeen.
    /// </summary>
    public const string ACTION_SEQ_NAME_1 = "FTUE_Action_Sequence_1";
    public const string ACTION_SEQ_NAME_1_EXIT = "FTUE_Action_Sequence_1_Exit";
    public const string ACTION_SEQ_NAME_2 = "FTUE_Action_Sequence_2";
    public const string ACTION_SEQ_NAME_ONBOARDING = "OnboardingFtue";
    public const string ACTION_SEQ_NAME_ECONOMY_CHANGE = "FTUE_Economy_Changes";

    public enum FTUEArray { FTUE_Solo_series_intro }

    Game gameManger;

    public static FTUEManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FTUEManager();
            }
            return instance;
        }
    }

    public FTUEManager()
    {
        FtueSeen = new Dictionary<string, bool>();
        // Read once here; if Game.GameInstance is null at construction, SetFTUEPlayed keeps
        // logging and returning without recording anything.
        gameManger = Game.GameInstance;
    }

    /// <summary>
    /// Marks the name and immediately requests a forced sync and a save, so each call causes
    /// network and disk work.
    /// </summary>
    public void SetFTUEPlayed(string ftueName)
    {
        if (gameManger == null)
        {
            PSGameUtil.LoggerError("FTUEManager", "SetFTUEPlayed", "No game instance");
            return;
        }

        if (FtueSeen.ContainsKey(ftueName))
        {
            FtueSeen[ftueName] = true;
        }
        else
        {
            FtueSeen.Add(ftueName, true);
        }

        PSEngineEvents.RaiseSyncToServer(gameManger, true, "none");
        
        PSGameUtil.RequestSaveContent(gameManger, true);
    }

    /// <summary>
    /// Names that were never recorded count as not played.
    /// </summary>
    public bool isFTUEPlayed(string ftueName)
    {
        if (FtueSeen.ContainsKey(ftueName))
        {
            return FtueSeen[ftueName];
        }

        return false;
    }

    /// <summary>
    /// Only entries set to true are written, each followed by ':'; for example, seen names A and B
    /// give "A:B:", and an empty map gives an empty string.
    /// </summary>
    public string EncodeFTUESeenData()
    {
        string encodedStr = "";

        if (FtueSeen == null || FtueSeen.Count <= 0) return encodedStr;

        foreach (KeyValuePair<string, bool> entry in FtueSeen)
        {
            if (entry.Value)
            {
                encodedStr += entry.Key + ":";
            }
        }
        return encodedStr;
    }

    /// <summary>
    /// Merges rather than replaces: each listed name is set to true, and entries not in the string
    /// are left as they are.
    /// </summary>
    public void DecodeFTUESeen(string ftueSeen)
    {
        if (string.IsNullOrEmpty(ftueSeen)) return;

        List<string> ftueList = ftueSeen.Split(':').ToList();

        try
        {
            foreach (string ftue in ftueList)
            {
                if (FtueSeen.ContainsKey(ftue))
                {
                    FtueSeen[ftue] = true;
                }
                else
                {
                    FtueSeen.Add(ftue, true);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FTUEManager", "DecodeFTUESeen", "Error in decoding ftue seen ", e);
        }
    }
}
