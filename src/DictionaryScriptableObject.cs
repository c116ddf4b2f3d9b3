/*
 * Asset storing a word array and a separate int score array.
 */
using UnityEngine;

public class DictionaryScriptableObject : ScriptableObject
{
    public string[] words;
    public int[] scores;
}
