/*
 * Serializable pairing of a word with an integer score.
 */
using System;
[Serializable]
public class ClassifiedDictionaryWord
{

    public string word;
    public int score;
    public ClassifiedDictionaryWord(string w, int s)
    {
        word = w;
        score = s;
    }
}
