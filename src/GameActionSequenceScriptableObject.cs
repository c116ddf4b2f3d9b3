/*
 * Asset that stores a sequence's name, requirement string and action assets, which
 * GameActionSequence.Setup copies.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameActionSequenceScriptableObject : ScriptableObject {
	public string sequenceName = "";
	public string requirements = "";
	[SerializeField]
    public List<GameAction> actionsList = new List<GameAction>();
}
