/*
 * Keeps one static current tab shared by all tab buttons, and colours each title yellow when it
 * matches and translucent white otherwise. Clicking a different tab while the leaderboard is
 * unlocked updates the shared state and raises OnTabChanged. Every tab and the scroll list receive
 * that event, so they recolour and rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class LeaderboardTab : MonoBehaviour
{

    [SerializeField] TMP_Text title;
    [SerializeField] TAB_STATE tabState;

    public static TAB_STATE CurrentTabState { get; private set; } = TAB_STATE.GENERAL;

    readonly Color32 YELLOW_COLOR_ACTIVE = new Color32(255, 222, 82, 255);
    /// <summary>
    /// The alpha works out to 255 × 0.6 = 153 after the byte cast.
    /// </summary>
    readonly Color32 WHITE_COLOR_INACTIVE = new Color32(255, 255, 255, (byte)(255*.6f));


    #region Event System

    public static event Action<object[]> OnTabChanged;

    void RaiseOnTabChanged(params object[] args)
    {
        OnTabChanged?.Invoke(args);
    }

    private void Awake()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized += Init;
        OnTabChanged += Init;
    }


    private void OnDestroy()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized -= Init;
        OnTabChanged -= Init;
    }


    #endregion


    /// <summary>
    /// The first TAB_STATE argument updates the shared state; with none, the colour follows the
    /// current state.
    /// </summary>
    public void Init(params object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is TAB_STATE)
            {
                CurrentTabState = (TAB_STATE)args[i];
                break;
            }
        }

        if (CurrentTabState == tabState)
        {
            title.color = YELLOW_COLOR_ACTIVE;
        }
        else
        {
            title.color = WHITE_COLOR_INACTIVE;
        }
    }

    public void TabClicked()
    {
        if (CurrentTabState == tabState)
        {
            return;
        }

        //do not allow tab change when leaderboard is locked.
        if (LeaderBoardDataManager.Instance == null || !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
        {
            return;
        }

        SoundController.instance.PlayTapSound();
        // Set before raising the event so that handlers reading CurrentTabState see the new tab.
        CurrentTabState = tabState;

        RaiseOnTabChanged(tabState);
    }

    public enum TAB_STATE
    {
        GENERAL,
        FRIENDS
    }

    
}
