/*
 * Leaderboard screen that owns the static events its header and panels listen to. Initialize reads
 * whether the screen was opened from the gameboard and which source opened it, and adds the
 * booster panel. It then raises the initialized event with the tab state and that flag, so
 * subscribers such as the header and the alert panel set themselves up. While shown, it listens
 * for reinitialize and booster-toggle requests and drops them in DoBeforeHide, so timers elsewhere
 * can refresh it without holding a reference.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using TMPro;
using DG.Tweening;
using UnityEngine.PlayerLoop;
using UnityEngine.Playables;
using StateMachine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class LeaderboardScreen : TweenedScreen
{
    #region Events
    public static event System.Action<object[]> OnLeaderboardScreenInitialized;
    private static void RaiseOnLeaderboardScreenInitialized(params object[] args)
    {
        OnLeaderboardScreenInitialized?.Invoke(args);
    }

    private static event System.Action OnReinitializeRequested;
    /// <summary>
    /// Called by the TimeManager completion callbacks the header registers. It has no effect while
    /// no screen has subscribed.
    /// </summary>
    public static void RaiseOnRequestToReinitializeLeaderboardScreen()
    {
        OnReinitializeRequested?.Invoke();
    }

    private static event System.Action<bool> OnToggleBoosterPanel;
    /// <summary>
    /// Shows or hides the booster panel of the open leaderboard screen.
    /// </summary>
    public static void RaiseOnToggleBoosterPanel(bool show)
    {
        OnToggleBoosterPanel?.Invoke(show);
    }

    private void ToggleBoosterPanel(bool show)
    {
        // Guards the case where the booster panel has not been created yet.
        if (_leaderBoosterPanel != null)
            _leaderBoosterPanel.SetActive(show);
    }
    #endregion

    #region Getters
    private GameObject boosterPanel;
    public GameObject BoosterPanel
    {
        // Loaded from the leaderboard bundle on first access and cached; SetupBoosterPanel clones
        // it rather than using it directly.
        get 
        {
            if (boosterPanel == null)
            {
                boosterPanel = WordOnAssetLoader.LoadAsset(boosterPanel, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, BOOSTER_PANEL_CONTROL_NAME, "leaderboard", false) as GameObject;
            }
            return boosterPanel; 
        }
    }
    #endregion

    #region Instance Variables
    private bool _comingFromGameboard = false;
    private GameObject _leaderBoosterPanel = null;
    private const string BOOSTER_PANEL_CONTROL_NAME = "BoosterPanel";
    private const string BOOSTER_PANEL_VAR_1_NAME = "BoosterPanelV2";

    #endregion

    #region Unity Overrides
    protected override void Start()
    {
        base.Start();
    }
    #endregion

    #region Screen Events
    public override BaseScreen Initialize(params object[] parameters)
    {
        _comingFromGameboard = false;
        string source = "";
        // Parameter 0 is the came-from-gameboard flag and parameter 1 the tracking source. A
        // missing entry or wrong type leaves the defaults of false and an empty string.
        if(parameters != null)
        {
            if (parameters.Length >= 1 && parameters[0] is bool)
            {
                _comingFromGameboard = (bool)parameters[0];
            }
            if (parameters.Length >= 2 && parameters[1] is string)
            {
                source = (string)parameters[1];
            }
        }
        SetupBoosterPanel();
        // Raised after the booster panel exists, and always starts on the general tab.
        RaiseOnLeaderboardScreenInitialized(LeaderboardTab.TAB_STATE.GENERAL, _comingFromGameboard);
        // Subscribed on every Initialize and removed in DoBeforeHide; without that removal the
        // static event would keep calling a hidden screen.
        OnReinitializeRequested += ReinitializeScreen;
        OnToggleBoosterPanel += ToggleBoosterPanel;
        Track.TrackCounter("main", "footer", "leaderboard", "view", source);
        PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.PostShow);

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
    }

    private void SetupBoosterPanel()
    {
        _leaderBoosterPanel = Instantiate(BoosterPanel, transform);
        _leaderBoosterPanel.SetActive(LeaderboardBoosterPanel.CanShowBoosterPanel);
        if (_comingFromGameboard)
        {
            // Switching to a middle-center anchor makes sizeDelta equal the panel's size. The
            // height can then be cut by 210, for example from 600 to 390, before the panel is
            // anchored to stretch along the bottom.
            RectTransform rect = _leaderBoosterPanel.transform as RectTransform;
            RectTransformTool.SetAnchorPreset(rect, RectTransformTool.AnchorPreset.MiddleCenter);
            rect.sizeDelta = new Vector2(rect.rect.width, rect.rect.height - 210f);
            RectTransformTool.SetAnchorPreset(rect, RectTransformTool.AnchorPreset.HorStretchBottom);
        }
    }

    private void ReinitializeScreen()
    {
        // Keeps the tab the user is currently on, rather than resetting to the general tab as
        // Initialize does.
        RaiseOnLeaderboardScreenInitialized(new object[] { LeaderboardTab.CurrentTabState, _comingFromGameboard });
    }
    #endregion

    #region Button Actions
    public void InfoButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "leaderboard", "info");
        PSScreenManager.ShowPopup<LeaderboardFTUEPopup>();
    }
    #endregion

    #region Destroy
    public override void DoBeforeHide()
    {
        OnReinitializeRequested -= ReinitializeScreen;
        OnToggleBoosterPanel -= ToggleBoosterPanel;
    }
    #endregion

    public override void HardwareBackButtonPressed()
    {
        if (ScreenManager.PreviousScreenType == typeof(GameboardScreen) && StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame != null)
        {
            GameEvents.RaiseOnMultiplayerGameClicked(StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame);
        }
        else
        {
            base.HardwareBackButtonPressed();
        }
    }
}
