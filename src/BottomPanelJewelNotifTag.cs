/*
 * Tags bottom panel jewel notifications by kind, with NONE fixed at zero.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum BottomPanelJewelNotifTag
{   
    NONE = 0,   
    DOT,
    DEAL,
    LIVE,
    QUEST,
}
