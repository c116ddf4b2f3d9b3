/*
 * Holds the game's word dictionary in memory and answers lookups on it. LoadWordDictionaryNew must
 * run first. From the parallel word and score arrays it fills three maps (1-based index to word,
 * word to score, word to index), a set of every prefix, and a list of good words for bot use,
 * filtered against the hard-coded explicit set. The lookup methods then read those structures;
 * most lowercase their input first, so stored words need to be lowercase to be found.
 */
using ObsaRio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WordListManager
{
    #region CONSTANTS
    /// <summary>
    /// Only an initial capacity for the three maps; a larger dictionary still loads.
    /// </summary>
    private const int MAX_WORDS = 100000;
    private const string FILE_WORD_LIST = "dictionary.txt";
    #endregion

    private static Dictionary<int, string> indexWordDictMap;
    private static Dictionary<string, int> scoreIndexDictMap;
    private static Dictionary<string, int> wordIndexDictMap;
    /// <summary>
    /// Every prefix of every dictionary word, filled by LoadWordDictionaryNew.
    /// </summary>
    private static HashSet<string> prefixes;
    private static List<string> goodWords;
    private static HashSet<string> explicitWords = null;
    private static bool dictionaryLoaded = false;

    /// <summary>
    /// Public propert for accessing list of good words - does not include terrible words in our dict.
    /// </summary>
    public static List<string> GoodWords
    {
        get { return goodWords; }
    }

    public static Dictionary<string, int> ScoreDictMap
    {
      get { return scoreIndexDictMap; }    
    }

    /// <summary>
    /// A word missing from the map gets score 0, so only words with a positive stored score count
    /// as common.
    /// </summary>
    public static bool IsCommonWord(string word)
    {
        word = word.ToLower();
        int score = 0;
        if(scoreIndexDictMap.ContainsKey(word))
        {
            score = scoreIndexDictMap[word];
        }
        return (score > 0);
    }



    /// <summary>
    /// Loads the explicitWords scriptable object through the asset loader on every access; nothing
    /// is cached.
    /// </summary>
    private static StringListScriptableObject ExplicitWordsScriptableObject
    {
        get
        {
            StringListScriptableObject explicitWordsScriptableObject = null;
            explicitWordsScriptableObject = ((StringListScriptableObject)WordOnAssetLoader.LoadAsset(
                                                                       explicitWordsScriptableObject,
                                                                       PSAssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT,
                                                                       "explicitWords"));
            return explicitWordsScriptableObject;
        }
    }

    

    public static void LoadWordDictionaryNew(DictionaryScriptableObject obj)
    {
        // All structures are rebuilt, so calling this again replaces the previous dictionary
        // completely.
        scoreIndexDictMap = new Dictionary<string, int>(MAX_WORDS);
        indexWordDictMap = new Dictionary<int, string>(MAX_WORDS);
        wordIndexDictMap = new Dictionary<string, int>(MAX_WORDS);
        // The explicit set must be assigned before the loop, because the good-word filter reads
        // it.
        LoadExplicitWordsList();
        goodWords = new List<string>();
        prefixes = new HashSet<string>();

        for (int i = 0 ; i < obj.words.Length; i++)
        {
            // Adds every leading substring from length 1 up, so cat adds c, ca and cat; the empty
            // string is never added.
            for (int j = 1; j <= obj.words[i].Length; j++)
            {
                prefixes.Add(obj.words[i].Substring(0, j));
            }
            // Indices are i+1, so the first word is 1 and 0 is never used. A repeated word keeps
            // both indices in indexWordDictMap, while wordIndexDictMap and the score map keep its
            // last occurrence.
            indexWordDictMap[i+1] = obj.words[i];
            scoreIndexDictMap[obj.words[i]] = obj.scores[i];
            wordIndexDictMap[obj.words[i]] = i+1;
            // Good words are 3 to 6 letters long, have a positive score and are not in the
            // explicit set.
            if(obj.words[i].Length >= 3 && obj.words[i].Length < 7 && obj.scores[i] > 0 && !explicitWords.Contains(obj.words[i]) )
            {
                goodWords.Add(obj.words[i]);
            }

        }

        dictionaryLoaded = true;
    }

    private static void LoadExplicitWordsList()
    {
        explicitWords = EXPLICIT_WORDS;
    }

    #region Explicit_Words_List
    /// <summary>
    /// Hard-coded lowercase block list. It uses the default case-sensitive comparer, so words must
    /// be lowercased before lookup.
    /// </summary>
    private static HashSet<string> EXPLICIT_WORDS = new HashSet<string> {
			// Content is explicit but doesn't bear language
			"anal",
			"anality",
			"anally",
			"antirape",
			"arse",
			"arses",
			"ass",
			"asses",
			"asshole",
			"assholes",
			"asslike",
			"badass",
			"badassed",
			"badasses",
			"bastard",
			"bastardies",
			"bastardise",
			"bastardised",
			"bastardises",
			"bastardising",
			"bastardization",
			"bastardizations",
			"bastardize",
			"bastardized",
			"bastardizes",
			"bastardizing",
			"bastardly",
			"bastards",
			"bastardy",
			"bitch",
			"bitched",
			"bitcheries",
			"bitchery",
			"bitchier",
			"bitchiest",
			"bitchily",
			"bitchiness",
			"bitchinesses",
			"bitching",
			"bitchy",
			"blowjob",
			"blowjobs",
			"bollocks",
			"boner",
			"boners",
			"boob",
			"boobed",
			"boobie",
			"boobies",
			"boobing",
			"boobish",
			"boobs",
			"booby",
			"brothel",
			"brothels",
			"bugger",
			"buggered",
			"buggeries",
			"buggering",
			"buggers",
			"buggery",
			"bullshit",
			"bullshits",
			"bullshitted",
			"bullshitting",
			"bum",
			"bums",
			"cassino",
			"cassinos",
			"cock",
			"cockier",
			"cockiest",
			"cockily",
			"cockiness",
			"cockinesses",
			"cocking",
			"cockish",
			"cocks",
			"cocksucker",
			"cocksuckers",
			"cocky",
			"crap",
			"crapped",
			"crapping",
			"craps",
			"cuckold",
			"cuckolded",
			"cuckolding",
			"cuckoldries",
			"cuckoldry",
			"cuckolds",
			"cum",
			"cunt",
			"cunts",
			"dick",
			"dicking",
			"dicks",
			"dicky",
			"dildo",
			"dildoe",
			"dildoes",
			"dildos",
			"fuck",
			"fucked",
			"fucker",
			"fuckers",
			"fucking",
			"fucks",
			"fuckup",
			"fuckups",
			"jackass",
			"jackasseries",
			"jackassery",
			"jackasses",
			"motherfucker",
			"motherfuckers",
			"motherfucking",
			"nigger",
			"niggers",
			"outbitch",
			"outbitched",
			"outbitches",
			"outbitching",
			"penis",
			"penises",
			"poppycock",
			"poppycocks",
			"preanal",
			"prick",
			"pricked",
			"rape",
			"raped",
			"raper",
			"rapers",
			"rapes",
			"shitty",
			"slut",
			"sluts",
			"sluttier",
			"sluttiest",
			"sluttish",
			"sluttishly",
			"sluttishness",
			"sluttishnesses",
			"slutty",
			"suck",
			"sucked",
			"sucker",
			"suckered",
			"suckering",
			"suckers",
			"sucks",
			"superbitch",
			"superbitches",
			"turd",
			"turds",
			"whored",
			"whoredom",
			"whoredoms",
			"whorehouse",
			"whorehouses",
			"whoremaster",
			"whoremasters",
			"whoremonger",
			"whoremongers",
			"whores",
			"whoreson",
			"whoresons",
			"whoring",
			"whorish",
			// suffixized variants
			"arsed",
			"arsehole",
			"arseholes",
			"bewhore",
			"bewhored",
			"bewhores",
			"bewhoring",
			"bitchfest",
			"bitchfests",
			"blowie",
			"blowies",
			"bollock",
			"bollocked",
			"bollocking",
			"bollockings",
			"bollocksed",
			"bollockses",
			"bollocksing",
			"boobhead",
			"boobheads",
			"bullshitter",
			"bullshitters",
			"cockteaser",
			"cockteasers",
			"dumbshit",
			"dumbshits",
			"fuckings",
			"fuckwit",
			"fuckwits",
			"headfuck",
			"headfucks",
			"mindfuck",
			"mindfucks",
			"niger",
			"nigers",
			"niggerdom",
			"niggerdoms",
			"niggered",
			"niggerhead",
			"niggerheads",
			"niggering",
			"niggerish",
			"niggerism",
			"niggerisms",
			"niggerling",
			"niggerlings",
			"niggery",
			"nincom",
			"nincoms",
			"nincum",
			"nincums",
			"shithole",
			"shitholes",
			"shiting",
			"shittily",
			"shittiness",
			"slutch",
			"slutches",
			"slutchier",
			"slutchiest",
			"slutchy",
			"slutteries",
			"sluttery",
			"smartarse",
			"smartarsed",
			"smartarses",
			"sonofabitch",
			"starfucker",
			"starfuckers",
			"starfucking",
			"starfuckings",
			"tightass",
			"tightassed",
			"tightasses",
			"whoremasteries",
			"whoremasterly",
			"whoremastery",
			"whoremistress",
			"whoremistresses",
			"whoremongeries",
			"whoremongery",
			"whorishness"
			};

    #endregion

    /// <summary>
    /// Indices are 1-based as assigned at load; an unknown index returns an empty string rather
    /// than null.
    /// </summary>
    public static string GetWordForIndex(int index)
    {
        string word = "";
        if (indexWordDictMap.ContainsKey(index))
        {
            word = indexWordDictMap[index];
        }
        return word;
    }

    private static bool ContainsKey(string key)
    {
        if (wordIndexDictMap.ContainsKey(key))
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Checks to see if a word can be played (i.e it is insude the dictionary and
    /// also not a terrible word)
    /// </summary>
    /// <param name="word"></param>
    /// <returns>Returns true if the word is playable and false otherwise</returns>
    public static bool CheckIfWordPlayable(string word)
    {
        // Input is lowercased, so case does not matter. A word must be in the dictionary and
        // absent from the explicit set.
        word = word.ToLower();
       
        return (wordIndexDictMap.ContainsKey(word) && !explicitWords.Contains(word));
    }

    /// <summary>
    /// returns a list of all game-playable words
    /// </summary>
    /// <returns>Game Playable words</returns>
    public static List<string> GetDictionaryList(bool useBotOnlyDictionary = false)
    {
        // The bot list is the manager's own list, so a caller that changes it changes goodWords.
        // The full list is a new copy of the keys on each call.
        if (useBotOnlyDictionary)
        {
            return goodWords;
        }
        return wordIndexDictMap.Keys.ToList();
    }
    /// <summary>
    /// returns true if a word is explicit
    /// </summary>
    /// <param name="word"></param>
    /// <returns></returns>
    public static bool CheckIfExplicitWord(string word)
    {
        // Unlike the other checks this does not lowercase, so a listed word written in any other
        // case is not matched.
        return explicitWords.Contains(word);
    }

    public static bool CheckIfExplicitWordForChat(string word)
    {
        word = word.ToLower();
        // Uses the separate chat list from ChatExplicitWordListScriptableObject, not the in-game
        // explicit set.
        return ChatExplicitWordListScriptableObject.ExplicitWordsHashSet.Contains(word);
    }
    /// <summary>
    /// Checks if a word exists in the sowpods dictionary and returns its integer index.
    /// If the word does not exists, it returns -1.
    /// </summary>
    /// <param name="word">The string word for which we need the value index</param>
    /// <returns>The integer index of the word in the dictionary or -1 if it doesn't exist.</returns>
    public static int GetWordId(string word)
    {
        // Returns the 1-based index from load, so valid ids start at 1 and -1 marks an unknown
        // word.
        word = word.ToLower();
        int result = -1;
        if (ContainsKey(word))
        {
            result = wordIndexDictMap[word];
        }

        return result;
    }

    /// <summary>
    /// Matching is case-sensitive and a whole word counts as its own prefix. An empty string
    /// returns false, since no empty prefix is stored.
    /// </summary>
    public static bool ContainsKeyAsPrefix(string key)
    {
        if (key == null)
        {
            throw new System.ArgumentNullException("key");
        }
        if (prefixes.Contains(key))
        {
            return true;
        }
        else return false;
    }
}
