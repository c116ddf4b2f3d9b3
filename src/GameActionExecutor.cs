/*
 * Component that holds a list of sequence assets, hidden from the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameActionExecutor : MonoBehaviour
{
    [HideInInspector]
    public List<GameActionSequenceScriptableObject> seqList;
}
