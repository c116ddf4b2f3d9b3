/*
 * Unity asset that stores a serialized list of popup entries set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupListScriptableObject : ScriptableObject
{
    [SerializeField]
    public List<PopupListData> popupList;
}
