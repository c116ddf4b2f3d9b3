/*
 * Supplies the popup manager's cooldown and limit rules from RuntimeWrapper.PopupManagerRuntimes.
 * It tracks the last popup's time and session turn count in static fields shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePopupManager : PopupManager

{
    public static long lastPopupSeenAt = 0;
    private static int lastPopupSeenMoveCount = 0;
    /// <summary>
    /// Set when a notification tap asks for a popup; the move cooldown then passes until the next
    /// popup is seen.
    /// </summary>
    public static bool ForceSatisfyMoveCooldown = false;
    public override bool IsPopupCooldownSatisfied()
    {
        // Example: with lastPopupSeenAt 1000 and globalCooldown 300, the cooldown is satisfied
        // once the timestamp reaches 1300. With the initial 0, the timestamp only needs to reach
        // 300.
        return lastPopupSeenAt + RuntimeWrapper.PopupManagerRuntimes.globalCooldown <= PSUtil.GetCurrentTimestamp();
    }

    public override bool IsPopupMoveCooldownSatisfied()
    {
        // Example: 7 turns played, last popup at turn 4 and globalMoveCooldown 3 give 3 >= 3, so
        // true. An experiment value of 0 skips the check.
        if (Experiments.PopupInterruptionsExp == 0 || ForceSatisfyMoveCooldown)
        {
            return true;
        }
        return EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession() - lastPopupSeenMoveCount >= RuntimeWrapper.PopupManagerRuntimes.globalMoveCooldown;
    }

    public override int GetPopupManagerMaxPopupRuntimeCount()
    {
        return RuntimeWrapper.PopupManagerRuntimes.maxPopupCount;
    }

    public override void SetLastPopupSeen()
    {
        lastPopupSeenAt = PSUtil.GetCurrentTimestamp();
    }

    public override void SetLastPopupSeenMoveCount()
    {
        lastPopupSeenMoveCount = EngagementMetrics.Instance.GetTurnsPlayedInCurrentSession();
        ForceSatisfyMoveCooldown = false;
    }

    protected override List<PopupListData> GetPopupAssetList()
    {
        return WordOnAssetLoader.instance.PopupListScriptableObjectData.popupList;
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
