/*
 * Leaderboard profile prompt shown as a first-time popup. Initialize takes the target parent
 * RectTransform from parameters[0]. Other code raises the static position event, which moves the
 * prompt under that parent and hides the booster panel. DoBeforeHide moves the prompt back under
 * its original parent. Tapping the prompt or the edit button raises the canvas-removal event, logs
 * a metric and closes through the back-button path.
 */
using System;
using WellaLor;
using UnityEngine;

public class LeaderboardProfilePopupPrompt : PopupScreen
{
    [SerializeField] private RectTransform _promptRt;

    private RectTransform _promptParent;
    private Transform _promptRtParent;

    private static event Action OnUpdatePromptPos;
    public static event Action OnRemoveLbPlayerPanelCanvas;

    public static void RaiseUpdateProfilePopupPromptPosition() => OnUpdatePromptPos?.Invoke();
    private static void RaiseOnRemoveLbPlayerPanelCanvas() => OnRemoveLbPlayerPanelCanvas?.Invoke();

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The first parameter must be a RectTransform. An empty array or another type throws here.
        _promptParent = (RectTransform) parameters[0];
        return base.Initialize(parameters);
    }

    private void Awake()
    {
        // This handler is subscribed in Awake and removed in OnDestroy, so the static event never
        // keeps a destroyed popup.
        OnUpdatePromptPos+= UpdatePromptPos;
    }
    
    private void OnDestroy()
    {
        OnUpdatePromptPos-= UpdatePromptPos;
    }

    public override void PostShow()
    {
        FTUEManager.Instance.SetFTUEPlayed(FTUEType.leaderboardScreenProfileIntroToaster);
        Track.TrackCounter("dialog", o: "profile_lb_ftue", f: "view");
        base.PostShow();
    }

    public void UpdatePromptPos()
    {
        // The original parent is saved before moving so DoBeforeHide can restore it. If this never
        // runs, DoBeforeHide passes null and moves the prompt to the scene root.
        _promptRtParent = _promptRt.parent;
        _promptRt.SetParent(_promptParent);
        // With anchors at the top centre, a bottom-centre pivot and a zero offset, the prompt's
        // bottom edge sits centred on the parent's top edge.
        _promptRt.anchorMax = new Vector2(0.5f, 1);
        _promptRt.anchorMin = new Vector2(0.5f, 1);
        _promptRt.pivot = new Vector2(0.5f,0);
        _promptRt.anchoredPosition = Vector3.zero;

        if (LeaderboardBoosterPanel.CanShowBoosterPanel)
            LeaderboardScreen.RaiseOnToggleBoosterPanel(false);
    }

    public void PopupTapped()
    {
        RaiseOnRemoveLbPlayerPanelCanvas();
        
        Track.TrackCounter("dialog", o: "profile_lb_ftue", f: "close", g: "user_dismissed");
        
        // Closing goes through the override below, so the booster panel is shown again when
        // allowed.
        HardwareBackButtonPressed();
    }
    
    public void EditProfileClicked()
    {
        RaiseOnRemoveLbPlayerPanelCanvas();
        EditProfileDummyPopup.SetPopupShownMetrics();
        Track.TrackCounter("dialog", o: "profile_lb_ftue", f: "edit_profile");
        PSScreenManager.ShowPopup<EditProfilePopupV2>();
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        if (LeaderboardBoosterPanel.CanShowBoosterPanel)
            LeaderboardScreen.RaiseOnToggleBoosterPanel(true);
        
        base.HardwareBackButtonPressed();
    }

    public override void DoBeforeHide()
    {
        _promptRt.SetParent(_promptRtParent);
        base.DoBeforeHide();
    }
}
