/*
 * Builds a letter tile queue from fixed per-letter counts, with letterOccurenceMap holding how
 * many of each letter remain as letters are taken. The constructor scales letter scores by the
 * round, fills the counts from the standard bag, and loads the shared tile draw settings.
 * MakeLetterQueue then places a first rack, either hard-coded or drawn under vowel and
 * special-letter rules. After it come racks drawn from the pattern buckets and finally the
 * shuffled leftovers. Scores and counts are keyed by the uppercase strings in letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
public class LetterBag
{
    /// <summary>
    /// Shared by all instances and loaded by the first constructor that finds it null;
    /// GetCompleteQueue reads its combos and buckets.
    /// </summary>
    public static TileDrawScriptableObject tileDrawScriptableObject;
    private static readonly int[] LETTER_BAG = new int[] {10, 2, 2, 4, 12, 2, 3, 3, 9, 1, 1, 4, 2, 6, 7, 2, 1, 5, 5, 8, 5, 2, 2, 1, 2, 1};
    //A = 10, B =  2, C =  2, D =  4, E = 12, F =  2, G =  3, H =  3, I =  9
    //J = 1,  K =  1, L =  4, M =  2, N =  6, O =  7, P =  2, Q =  1, R = 5
    //S = 5,  T =  8, U =  5, V =  2, W =  2, X =  1, Y =  2, Z =  1 

    public string[] vowels = { "A", "E", "I", "O", "U" };
    public string[] specialLetters = {"J", "Q", "X", "Z"};
    public string[] letters = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"}; 
    
    /// <summary>
    /// Base score per letter, matched to letters by index (A=1, Q=11, Z=11) and multiplied by the
    /// round in MakeLetterScoreMap.
    /// </summary>
    public int[] letterScore = new int[]{ 1,    3,  3,  2,  1,  4,  3,  4,  1,
                                                  10,  5,  1,  3,  2,  1,  3,  11,
                                                  1,  1,  1,  3,  4,  4,  8,  4,
    11};

    Dictionary<string, int> letterScoreMap = new Dictionary<string, int>();
    /// <summary>
    /// Remaining count per letter; every draw decrements it, so it holds only what has not yet been
    /// placed in the queue.
    /// </summary>
    Dictionary<string, int> letterOccurenceMap = new Dictionary<string, int>();

    /// <summary>
    /// Static, so it keeps counting across LetterBag instances; it selects the next easy rack for a
    /// player with no created games.
    /// </summary>
    private static int localHardCodedRacksIndex = 0;
    
    /// <summary>
    /// With the default roundNo of -1 every base score is negated, so E scores -1.
    /// </summary>
    public LetterBag(int roundNo = -1)
    {
        MakeLetterScoreMap(roundNo);
        MakeLetterOccurenceMap(AssignNewLetterBag());

        if (tileDrawScriptableObject == null)
        {
            tileDrawScriptableObject = WordOnAssetLoader.instance.TileDrawScriptableObject;
        }
    }
    
    public Dictionary<string, int> LetterScoreMap
    {
        get
        {
            return letterScoreMap;
        }
    }

    public Dictionary<string, int> LetterOccurenceMap
    {
        get
        {
            return letterOccurenceMap;
        }
    }

    /// <summary>
    /// A non-empty hardcodedFirstRack is used as given and consumes no counts, so its letters can
    /// appear again later in the queue.
    /// </summary>
    public string MakeLetterQueue(bool useHardCodedRack = false, string hardcodedFirstRack = "")
    {
        StringBuilder letterQueue = new StringBuilder();

        if (string.IsNullOrEmpty(hardcodedFirstRack))
        {
            string firstRack = GetFirstRack(useHardCodedRack);
            CheckIfAnyLetterIsMoreThan3Times(firstRack);
            letterQueue.Append(firstRack);
        }
        else
        {
            letterQueue.Append(hardcodedFirstRack);
        }

        letterQueue.Append(GetCompleteQueue());
        return letterQueue.ToString();
    }

    private void CheckIfAnyLetterIsMoreThan3Times(string rack)
    {
        while (rack.Length > 0)
        {
            int count = 0;
            for (int i = 0; i < rack.Length; i++)
            {
                if (rack[0] == rack[i])
                {
                    count += 1;
                }
            }
            rack = rack.Replace(rack[0].ToString(), string.Empty);
        }
        
    }

    /// <summary>
    /// Draws the main body of the queue from what remains after the first rack. The number of
    /// pattern rounds is the remaining total divided by 7. With the full bag of 102 tiles and a
    /// 7-letter first rack taken, 95 / 7 gives 13 rounds. Each round picks a combo and draws from
    /// its three buckets in order. A bucket may yield fewer letters than its maximum when copies
    /// run out.
    /// </summary>
    string GetCompleteQueue()
    {
        StringBuilder letterQueue = new StringBuilder();
        StringBuilder letterBucket = new StringBuilder();
        int totalLetterInTheBag = letterOccurenceMap.Values.Sum();
        int maxRacks = totalLetterInTheBag/7;
        for (int i = 0; i < maxRacks; i++)
        {
            StringBuilder positionSet = new StringBuilder();
            int patternId = PSUtil.GetRandomIntInRange(0, 1);
            for (int j = 0; j < 3; j++)
            {
                letterBucket = GetLetterFromBucket(tileDrawScriptableObject.combos[patternId].buckets[j]);
                positionSet.Append(letterBucket);
                letterQueue.Append(letterBucket);
            }
        }

        //After this point letterOccurenceMap has only leftover letters
        List<string> leftOverBunch = new List<string>();
        // Appends each letter still counted, one entry per remaining copy, so the finished queue
        // uses up the whole bag.
        foreach (var kvp in letterOccurenceMap)
        {
            if(kvp.Value == 0)
            {
                continue;
            }            
            for (int i = 0; i < kvp.Value; i++)
            {
                leftOverBunch.Add(kvp.Key);
            }
        }
        PSUtil.Shuffle<string>(leftOverBunch);
        for(int i=0; i<leftOverBunch.Count; i++)
        {
            letterQueue.Append(leftOverBunch[i]);
        }
        return letterQueue.ToString();
    }

    /// <summary>
    /// Gathers one entry per remaining copy of each bucket letter, shuffles them, then picks random
    /// indices not picked before, consuming each picked letter until maxLetterToBeDrawn are taken.
    /// The loop ends when the quota is met, the pool is empty, or the set of picked indices reaches
    /// the pool size; in that last case the index just added is not drawn.
    /// </summary>
    StringBuilder GetLetterFromBucket(TileDrawScriptableObject.Bucket bucket)
    {
        StringBuilder letterBucket = new StringBuilder();
        int letterBucketCount = bucket.maxLetterToBeDrawn;
        List<string> innerLetterBunch = new List<string>();
        for (int i = 0; i < bucket.letters.Length; i++)
        {
            string currentLetter = bucket.letters[i];
            // The dictionary indexer throws if a bucket letter is not a key in letterOccurenceMap.
            for (int j = 0; j < letterOccurenceMap[currentLetter]; j++)
            {
                innerLetterBunch.Add(currentLetter);
            }
        }

        PSUtil.Shuffle<string>(innerLetterBunch);
        HashSet<int> seenIndex = new HashSet<int>();
        while (letterBucketCount > 0 && innerLetterBunch.Count > 0)
        {
            int index = PSUtil.GetRandomIntInRange(0, innerLetterBunch.Count);
            var indexAdd = seenIndex.Add(index);
            if (seenIndex.Count == innerLetterBunch.Count)
            {
                break;
            }
            if (!indexAdd)
            {
                continue;
            }
            string letter = innerLetterBunch[index];
            if (CanConsumeLetter(letter))
            {
                letterBucket.Append(letter);
                ConsumeLetterFromBag(letter);
                letterBucketCount--;
            }

        }
        return letterBucket;
    }

    /// <summary>
    /// Hard-coded easy racks apply only while the FTUE_Initial_Racks tutorial is unplayed. A player
    /// with no created games takes the rack at localHardCodedRacksIndex. Others take the rack at
    /// InitialRacksIndex while it is below EasyRackCount. Both paths advance InitialRacksIndex, and
    /// neither consumes counts from the bag.
    /// </summary>
    string GetFirstRack(bool useHardCodedRack)
    {
        StringBuilder firstRackBuilder = new StringBuilder();
        int totalGamesPlayed = Game.GameInstance.TotalCreatedGames;

        if (useHardCodedRack)
        {
            List<string> easyFiveStarRacks = ClassifiedDictionaryScriptableObject.EasyTileRack.Keys.ToList<string>();
            if (totalGamesPlayed >= 0)
            {
                //If the local user has no games played and played the FRE.. well do not use hardcoded racks
                //But for old users who played the FRE  .. play hardcoded racks 
                if (totalGamesPlayed == 0 && !FTUEManager.Instance.isFTUEPlayed("FTUE_Initial_Racks"))
                {
                    firstRackBuilder.Append(easyFiveStarRacks[localHardCodedRacksIndex]);
                    D0TileRackData.InitialRacksIndex++;
                    localHardCodedRacksIndex++;
                    return firstRackBuilder.ToString();
                }

                if (!FTUEManager.Instance.isFTUEPlayed("FTUE_Initial_Racks"))
                {
                    if (D0TileRackData.InitialRacksIndex < RuntimeWrapper.EasyRackCount)
                    {
                        firstRackBuilder.Append(easyFiveStarRacks[D0TileRackData.InitialRacksIndex]);
                        D0TileRackData.InitialRacksIndex++;
                        return firstRackBuilder.ToString();
                    }
                }
            }
        }
        
        // Two vowel attempts; a vowel with no copies left is skipped, not redrawn, so this can add
        // fewer than two.
        for (int i = 0; i < 2; i++)
        {
            string vowel = vowels[PSUtil.GetRandomIntInRange(0, vowels.Length)];
            if (CanConsumeLetter(vowel))
            {
                firstRackBuilder.Append(vowel);
                ConsumeLetterFromBag(vowel);
            }
        }

        bool specialLetterInFirstRack = false;
        int random = PSUtil.GetRandomIntInRange(0, 101);
        // Even values add a special letter and leave 4 more picks, while odd values leave 5, so a
        // rack that gets both vowels and the special letter reaches 7: 2 + 1 + 4.
        specialLetterInFirstRack = random % 2 == 0 ? true : false;
        int limit = specialLetterInFirstRack ? 4 : 5;
        
        if (specialLetterInFirstRack)
        {
            string specialLetter = specialLetters[PSUtil.GetRandomIntInRange(0, specialLetters.Length)];
            if (CanConsumeLetter(specialLetter))
            {
                firstRackBuilder.Append(specialLetter);
                ConsumeLetterFromBag(specialLetter);
            }
        }


        // Each pick comes from GetRandomLetterForFirstRack, which returns only a letter with a
        // copy left, so this consumption never takes a count below zero.
        for (int i = 0; i < limit; i++)
        {
            string firstRack = firstRackBuilder.ToString();
            string value = GetRandomLetterForFirstRack(firstRack);
            firstRackBuilder.Append(value);
            ConsumeLetterFromBag(value);
        }
        return firstRackBuilder.ToString();
    }

    bool CanConsumeLetter(string letter)
    {
        if (letterOccurenceMap[letter] > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decrements without a check; each caller tests availability first.
    /// </summary>
    void ConsumeLetterFromBag(string letter)
    {
        int letterCount = letterOccurenceMap[letter];
        letterCount--;
        letterOccurenceMap[letter] = letterCount;
    }

    /// <summary>
    /// Redraws recursively until the letter is available, appears fewer than two times in the rack,
    /// and is not a second special letter. For the rack "AEA", another A is rejected because A
    /// already appears twice. The letter is not consumed here; the caller does that.
    /// </summary>
    public string GetRandomLetterForFirstRack(string rack)
    {
        bool SpecialLetterAlreadyUsed = IsSpecialLetterAlreadyUsed(rack);
        string value = letters[PSUtil.GetRandomIntInRange(0, letters.Length)];
        
        if(SpecialLetterAlreadyUsed && specialLetters.Contains(value))
        {
            return GetRandomLetterForFirstRack(rack);
        }

        if (GetLetterCountFromString(value, rack) < 2 && CanConsumeLetter(value))
        {
            return value;
        }
        else
        {
            return GetRandomLetterForFirstRack(rack);
        }
    }

    private bool IsSpecialLetterAlreadyUsed(string rack)
    {
        for (int i = 0; i < rack.Length; i++)
        {
            //If we have already consumed a special letter.
            if (specialLetters.Contains(rack[i].ToString()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts by splitting: "AAB" split on "A" gives three parts, so the count is 2.
    /// </summary>
    int GetLetterCountFromString(string letter, string str)
    {
        int count = 0;
        string[] splits = str.Split(new string[] { letter }, StringSplitOptions.None);
        count = splits.Length - 1;
        return count;
    }


    /// <summary>
    /// Fills the returned map, and the instance map when setBaseRef is true, with base score times
    /// roundNo; in round 2, Q scores 22. Passing false computes another round's scores without
    /// changing LetterScoreMap.
    /// </summary>
    public Dictionary<string, int> MakeLetterScoreMap(int roundNo, bool setBaseRef = true)
    {
        var scoreMap = new Dictionary<string, int>();
        if (letters.Length != letterScore.Length)
        {
            PSGameUtil.LoggerError("LetterBag", nameof(MakeLetterScoreMap), "Fix the issue.. something is wrong");
        }

        for (int i = 0; i < letters.Length; i++)
        {
            if(setBaseRef) letterScoreMap[letters[i]] = letterScore[i] * roundNo;

            scoreMap[letters[i]] = letterScore[i] * roundNo;
        }

        return scoreMap;
    }

    /// <summary>
    /// Copies counts by index into the dictionary, overwriting earlier values; later consumption
    /// changes only the dictionary, not the given array.
    /// </summary>
    public void MakeLetterOccurenceMap(int[] playerLetterBag)
    {
        if(letters.Length != letterScore.Length)
        {
            PSGameUtil.LoggerError("LetterBag", nameof(MakeLetterOccurenceMap), "Fix the issue.. something is wrong");         
        }

        for (int i = 0; i < letters.Length; i++)
        {
             letterOccurenceMap[letters[i]] = playerLetterBag[i];
        }
    }

    /// <summary>
    /// Returns the shared static array itself, not a copy.
    /// </summary>
    public int[] AssignNewLetterBag()
    {
        return LETTER_BAG;
    }

    /// <summary>
    /// Picks vowels at random and recurses until one has a copy left, then consumes it.
    /// </summary>
    public string GetRandomVowel()
    {
        string letter = vowels[PSUtil.GetRandomIntInRange(0, vowels.Length)];
        if (letterOccurenceMap[letter] > 0)
        {
            int occurrences = letterOccurenceMap[letter];
            occurrences -= 1;
            letterOccurenceMap[letter] = occurrences;
            return letter;
        }
        else
        {
            return GetRandomVowel();
        }
    }

    /// <summary>
    /// Unlike GetRandomVowel, returns an available letter without consuming it.
    /// </summary>
    public string GetRandomLetter()
    {
        string letter = letters[PSUtil.GetRandomIntInRange(0, letters.Length)];
        if (CanConsumeLetter(letter))
        {
            return letter;
        }
        else
        {
            return GetRandomLetter();
        }
    }
}
