/*
 * Serializable pairing of a rack string with a list of possible words; the constructor stores the
 * list reference without copying it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WordToContextualWordsMapping
{
    public string rack;
    public List<string> wordsPossible;

    public WordToContextualWordsMapping(string word, List<string> possibleWords)
    {
        this.rack = word;
        this.wordsPossible = possibleWords;
    }
}
