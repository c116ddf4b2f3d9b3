using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Words picked for hints, with their scores, and the fixed racks used during onboarding. The
/// static accessors read the asset through WordOnAssetLoader the first time they are used.
/// </summary>
public class ClassifiedDictionaryScriptableObject : ScriptableObject
{
    private const int MIN_WORD_LENGTH = 3;
    // A multiplayer board's row lengths (MultiPlayerGame.gridRowSlotsMap), plain slots.
    private const string DEFAULT_GRID_LAYOUT = "000;0000;00000;000000;0000000";

    public List<ClassifiedDictionaryWord> words;
    public string[] easyTileRacks;
    public string[] swapTileRacksOnboardingChanges;

    private static Dictionary<string, int> _easyTileRack;
    private static Dictionary<string, int> _swapTileRacksOnboardingChanges;
    private static List<ClassifiedDictionaryWord> _wordsByScore;

    private static ClassifiedDictionaryScriptableObject Data =>
        WordOnAssetLoader.instance == null ? null : WordOnAssetLoader.instance.ClassifiedDictionaryScriptableObjectData;

    /// <summary>
    /// Onboarding racks in asset order; the value is the rack's index.
    /// </summary>
    public static Dictionary<string, int> EasyTileRack
    {
        get
        {
            if (_easyTileRack == null)
            {
                _easyTileRack = ToIndexMap(Data?.easyTileRacks);
            }
            return _easyTileRack;
        }
    }

    /// <summary>
    /// Racks handed out for the first full swap of an easy rack, at the same index as that rack.
    /// </summary>
    public static Dictionary<string, int> SwapTileRacksOnboardingChanges
    {
        get
        {
            if (_swapTileRacksOnboardingChanges == null)
            {
                _swapTileRacksOnboardingChanges = ToIndexMap(Data?.swapTileRacksOnboardingChanges);
            }
            return _swapTileRacksOnboardingChanges;
        }
    }

    /// <summary>
    /// Highest-scoring hint word that the current player's rack can spell and that fits a row of
    /// the game's grid not in usedRows; "" when there is none.
    /// </summary>
    public static string GetContextualWordPrompt(MultiPlayerGame game, List<int> usedRows)
    {
        if (game == null || game.CurrentPlayer == null)
            return string.Empty;
        int maxLength = 0;
        if (game.GridData != null && game.GridData.Count > 0)
        {
            foreach (KeyValuePair<int, List<ScoreMultiplier>> row in game.GridData)
            {
                if (usedRows == null || !usedRows.Contains(row.Key))
                    maxLength = Math.Max(maxLength, row.Value.Count);
            }
        }
        else
        {
            maxLength = MaxFreeRowLength(usedRows);
        }
        return GetWordPrompt(game.CurrentPlayer.Rack, maxLength);
    }

    /// <summary>
    /// As above for a rack on the default grid layout.
    /// </summary>
    public static string GetContextualWordPrompt(string rack, List<int> usedRows)
    {
        return GetWordPrompt(rack, MaxFreeRowLength(usedRows));
    }

    private static int MaxFreeRowLength(List<int> usedRows)
    {
        string[] rows = DEFAULT_GRID_LAYOUT.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        int maxLength = 0;
        for (int i = 0; i < rows.Length; i++)
        {
            if (usedRows == null || !usedRows.Contains(i))
                maxLength = Math.Max(maxLength, rows[i].Length);
        }
        return maxLength;
    }

    private static string GetWordPrompt(string rack, int maxLength)
    {
        if (string.IsNullOrEmpty(rack) || maxLength < MIN_WORD_LENGTH)
            return string.Empty;
        if (_wordsByScore == null)
        {
            ClassifiedDictionaryScriptableObject data = Data;
            if (data == null || data.words == null)
                return string.Empty;
            _wordsByScore = data.words.Where(w => w != null && !string.IsNullOrEmpty(w.word))
                .OrderByDescending(w => w.score).ToList();
        }
        int[] rackFrequency = Util.FindFrequency(rack);
        foreach (ClassifiedDictionaryWord candidate in _wordsByScore)
        {
            int length = candidate.word.Length;
            if (length < MIN_WORD_LENGTH || length > maxLength)
                continue;
            if (Util.MatchFrequency(rackFrequency, Util.FindFrequency(candidate.word)))
                return candidate.word;
        }
        return string.Empty;
    }

    private static Dictionary<string, int> ToIndexMap(string[] racks)
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        if (racks == null)
            return map;
        for (int i = 0; i < racks.Length; i++)
        {
            if (!string.IsNullOrEmpty(racks[i]) && !map.ContainsKey(racks[i]))
                map.Add(racks[i], i);
        }
        return map;
    }
}
