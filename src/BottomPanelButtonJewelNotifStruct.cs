/*
 * Inspector-set pairing of a jewel notification object with its tag, both exposed read-only.
 */
using System;
using UnityEngine;

[Serializable]
public struct BottomPanelButtonJewelNotifStruct
{
    [SerializeField] private GameObject _jewelNotif;
    [SerializeField] private BottomPanelJewelNotifTag _notifTag;
    
    public GameObject JewelNotif => _jewelNotif;
    public BottomPanelJewelNotifTag NotifTag => _notifTag;
}
