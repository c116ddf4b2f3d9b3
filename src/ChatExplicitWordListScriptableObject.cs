/*
 * Serves the asset's explicit word list as a static set, built on first read from the asset
 * reached through WordOnAssetLoader.instance, and rebuilt whenever the cached set is null or
 * empty; the setter replaces the cache directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatExplicitWordListScriptableObject : ScriptableObject 
{
    [SerializeField]
    private List<string> explicitWordList;

    private static HashSet<string> _explicitWordsHashSet;
    public static HashSet<string> ExplicitWordsHashSet
    {
        get
        {
            if(_explicitWordsHashSet == null || _explicitWordsHashSet.Count == 0)
            {
                _explicitWordsHashSet = new HashSet<string>();
                int wordCount = WordOnAssetLoader.instance.ChatExplicitWordListScriptableObject.explicitWordList.Count;
                for (int i = 0; i < wordCount; i++)
                {
                    // HashSet.Add ignores repeats, so a word listed twice in the asset is stored
                    // once.
                    _explicitWordsHashSet.Add(WordOnAssetLoader.instance.ChatExplicitWordListScriptableObject.explicitWordList[i]);
                }
            }
            return _explicitWordsHashSet;
        }
        set => _explicitWordsHashSet = value;
    }
} 
