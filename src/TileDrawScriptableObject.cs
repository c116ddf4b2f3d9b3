using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Patterns for drawing racks: each combo lists the letter buckets a rack is built from, in order.
/// </summary>
public class TileDrawScriptableObject : ScriptableObject
{
    public List<Combo> combos;

    [System.Serializable]
    public class Combo
    {
        public List<Bucket> buckets;
    }

    [System.Serializable]
    public class Bucket
    {
        public string[] letters;
        public int maxLetterToBeDrawn;
    }
}
