/*
 * Builds the quest list each time the screen is shown. It first has the quest manager refresh all
 * quests, then copies the controller's daily and lifetime lists. For each non-empty list it adds
 * one container panel, daily first and only when daily quests are unlocked. The empty panel is
 * then moved to the end, and the layout is rebuilt at once so sizes are correct in the same frame.
 */
using common_infra.Unity.Sytezo.DataModels;
using WellaLor;
using PSCommon;
using UnityEngine;
using System.Collections.Generic;
using Sytezo.Consc.QuestSystem.Scripts.DataModel;
using UnityEngine.UI;

public class QuestCenterScreen : TweenedScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform _contentTransform;
    [SerializeField] private Transform _emptyPanel;
    [SerializeField] private Transform _topPos;

    private List<QuestViewData> _lifetimeQuests = new List<QuestViewData>();
    private List<QuestViewData> _dailyQuests = new List<QuestViewData>();

    private GameObject questPanelContainerPrefab;
    
    /// <summary>
    /// Loaded from the questcenter bundle on first access and then cached.
    /// </summary>
    public GameObject QuestPanelContainerPrefabGetter
    {
        get
        {
            if (questPanelContainerPrefab == null)
                questPanelContainerPrefab = WordOnAssetLoader.LoadAsset(questPanelContainerPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestPanelContainer",
                    "questcenter", false) as GameObject;
            return questPanelContainerPrefab;
        }
    }
    
    
    /// <summary>
    /// Static, so other code can read the top anchor position without a reference to the screen. It
    /// is set in Initialize.
    /// </summary>
    public static Vector2 topPositionTransform;

    public override BaseScreen Initialize(params object[] parameters)
    {
        topPositionTransform = _topPos.position;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        SytezoQuestsManager.Instance.UpdateAllQuests();
        SytezoQuestsManager.Instance.ViewQuestCenter();

        // Copied into a new list, so later changes to the controller's list do not change this
        // one.
        _dailyQuests = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);
        if (QuestCenterController.instance.IsDailyQuestUnlocked() && _dailyQuests.Count > 0)
        {
            CheckAndShowQuestContainerPanels(_dailyQuests, true);
        }

        _lifetimeQuests = new List<QuestViewData>(QuestCenterController.instance.LifeTimeQuestList);
        if (_lifetimeQuests.Count > 0)
        {
            CheckAndShowQuestContainerPanels(_lifetimeQuests);
        }
            
        _emptyPanel.SetAsLastSibling();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentTransform.GetComponent<RectTransform>());
        Track.TrackCounter("main", "footer", 
            "quest_center", "view", 
            "footer");
    }

    private void CheckAndShowQuestContainerPanels(List<QuestViewData> questList, bool isDailyQuestList = false)
    {
        // Each call adds a new container under the content and gives it the list and its daily
        // flag.
        GameObject questPanel = Instantiate(QuestPanelContainerPrefabGetter, _contentTransform);
        var container = questPanel.GetComponent<QuestPanelContainer>();
        container.Init(questList, isDailyQuestList);
    }
}
