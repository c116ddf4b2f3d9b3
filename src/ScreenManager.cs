/*
 * Extends the base screen manager as a singleton. It sizes the root canvas to the device aspect
 * ratio, raises a game event when a screen opens, picks the quit popup by experiment, and exposes
 * its canvases and camera. Awake must run before the static accessors are used, because they read
 * the instance it stores. Most overrides forward straight to the base class.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using MonsterLove.StateMachine;
using WellaLor;
using ObsaRioNotifications;
using PsOptimization;
using PsOptimization.CPlatform;
using PS.Ads;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wellezo.Core.Util;
using Wellezo.Tracker;

public class ScreenManager : PSScreenManager {
    private static ScreenManager instance;
    [SerializeField] protected Transform animationCanvas;
    [SerializeField] private Transform _hudCanvas;
    [SerializeField] private Camera _mainCamera;
    private RectTransform canvasRectTransform;

    public static ScreenManager Instance {
        get { return instance; }
    }

    public override void Awake() {
        base.Awake();
        // The static instance is only set here, so Instance returns null, and
        // GetAnimationCanvasTransform dereferences null, until this component has woken.
        instance = this;
        // Reads tweenedCanvas to find the root canvas, so that field must already be assigned when
        // this runs.
        SetRootCanvasSize();
        ASSET_BUNDLE_NAME = "screenbundle";
    }

    /// <summary>
    /// Scenario: When player is in third season and in his second MoveSelectScreen
    /// Without closing app if the player goes to home screen or any other screens 
    /// Then returns to MoveSelectScreen using continue button
    /// If the player presses back now the HomeScreenType will be null
    /// In that case a default HomeScreenType is assigned
    /// </summary>
    public void SetHomeScreenType() {
        // Only fills in the default when nothing is set, so a home screen type chosen elsewhere is
        // kept.
        if (HomeScreenType == null) {
            HomeScreenType = typeof(HomeScreenV2);
        }
    }

    private void SetRootCanvasSize() {
        canvasRectTransform = GetScreenRootCanvasRectTransform();
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        // 0.5625 is 9 divided by 16. A 1080 by 2340 screen gives about 0.46, so the scaler matches
        // width (0), while wider screens such as 3 by 4 match height (1).
        if (aspectRatio <= 0.5625f) {
            canvasRectTransform.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
        else {
            canvasRectTransform.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
    }

    protected override Transform GetParenForPopup(Type popupScreenType) {
        return base.GetParenForPopup(popupScreenType);
    }

    public override void ShowHomeScreen() {
        UIController.instance.ShowHomeScreen();
    }

    public override BaseScreen ShowInternalScreen(Type baseScreenType, params object[] parameters) {
        BaseScreen baseScreen = base.ShowInternalScreen(baseScreenType, parameters);
        // The change event fires only when the base call returns a screen.
        if (baseScreen != null) {
            GameEvents.RaiseOnSuccessfullyScreenChanged(baseScreen);
        }

        return baseScreen;
    }

    protected override T ShowInternalPopup<T>(Type popupScreenType, bool allowOverlapWithOtherPopups, params object[] parameters) {
        return base.ShowInternalPopup<T>(popupScreenType, allowOverlapWithOtherPopups, parameters);
    }

    private void CheckAndShowBannerAd(string unUsedAdIdVariable = "") {
    }

    public static void RefreshBannerAds(int alternateCurrentScreen = -1) {
    }

    public RectTransform GetScreenRootCanvasRectTransform() {
        var canvas = tweenedCanvas.GetComponent<Canvas>();

        // When tweenedCanvas is nested, the outermost canvas is returned so sizing applies to the
        // whole hierarchy.
        if (canvas.isRootCanvas)
            return tweenedCanvas.GetComponent<RectTransform>();
        else
            return canvas.rootCanvas.GetComponent<RectTransform>();
    }

    protected override void ShowQuitGamePopup() {
        base.ShowQuitGamePopup();

        // The base behaviour runs first, then exactly one of two quit popups is shown depending on
        // the popup UI experiment.
        if (Experiments.PopupUi == PopupUiExperiment.Inactive) {
            PSScreenManager.ShowPopup<QuitGamePopup>();
        } else {
            PSScreenManager.ShowPopup<QuitGamePopupNew>();
        }
    }

    public static Type PreviousScreenType {
        get {
            // The last history entry is the current screen, so the previous one is at Count minus
            // 2. History Home, Shop, Game gives Shop; with one entry or none the result is null.
            if (ScreenHistory.Count > 1) {
                return PSScreenManager.ScreenHistory[PSScreenManager.ScreenHistory.Count - 2].ScreenType;
            }

            return null;
        }
    }

    public override void Start() {
        base.Start();
    }

    public static Transform GetAnimationCanvasTransform() {
        return instance.animationCanvas.transform;
    }

    private List<RectTransform> activeCanvasList = new List<RectTransform>();

    public RectTransform GetCurrentActiveScreenCanvasRT() {
        return unstrechedtweenedCanvas.GetComponent<RectTransform>();
    }

    private RectTransform GetCurrentActivePopupCanvasRT() {
        return unstrechedPopupCanvas.GetComponent<RectTransform>();
    }

    private RectTransform GetCurrentActiveAnimationCanvasRT() {
        return animationCanvas.GetComponent<RectTransform>();
    }

    private RectTransform GetCurrentTopHudCanvasRT() {
        return _hudCanvas.GetComponent<RectTransform>();
    }

    public List<RectTransform> GetCurrentActiveScreenManagerCanvases() {
        // The list is filled once, on the first call, in the order screen, popup, animation, HUD.
        // The same list object is returned afterwards, so a caller that modifies it changes it for
        // later callers.
        if (activeCanvasList.Count == 0) {
            activeCanvasList.Add(GetCurrentActiveScreenCanvasRT());
            activeCanvasList.Add(GetCurrentActivePopupCanvasRT());
            activeCanvasList.Add(GetCurrentActiveAnimationCanvasRT());
            activeCanvasList.Add(GetCurrentTopHudCanvasRT());
        }

        return activeCanvasList;
    }

    public Camera GetMainCamera() {
        return _mainCamera;
    }

    public Canvas GetPopCanvas() {
        return unstrechedPopupCanvas.GetComponent<Canvas>();
    }

    #region DebugMenu Operations

    public PopupScreen ShowPopupViaDebugMenu(Type popupType, params object[] parameters) {
        // Both checks log and return null rather than throwing, and the popup is then shown with
        // overlap allowed over any popup already open.
        if (PSScreenManager._instance == null) {
            Debug.LogError("ScreenManager might not be initialized. Instance is null");
            return null;
        }

        if (PSScreenManager._instance.Focus == null) {
            Debug.LogError("Cannot show popup. Screen in focus is null");
            return null;
        }

        return base.ShowInternalPopup<PopupScreen>(popupType, true, parameters);
    }

    #endregion
}
