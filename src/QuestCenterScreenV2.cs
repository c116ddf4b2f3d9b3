/*
 * Fills the quest center screen each time it is shown. After the base PostShow, it asks the quest
 * manager to refresh and to log the view, copies the controller's daily and lifetime lists, and
 * adds one container per non-empty list. The daily list is added first, and only when daily quests
 * are unlocked. The empty panel is then moved to the end and the layout rebuilt, and the show time
 * and a view counter are recorded.
 */
using ObsaRio.UnityServices.Services.Gamebasis;
using ZallaVan;
using WellaLor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using common_infra.Unity.Sytezo.DataModels;


public class QuestCenterScreenV2 : TweenedScreen
{
    //MARK: GameObject References
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private RectTransform _contentTransform;
    [SerializeField]
    private Transform _emptyPanel;
    //MARK: Prefab References
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField]
    private AssetBundleReference<GameObject> _questPanelContainerPrefab;

    //MARK: Local Variables
    private List<QuestViewData> _lifetimeQuests;
    private List<QuestViewData> _dailyQuests;

    public override void PostShow()
    {
        base.PostShow();
        //Get current quest list
        SytezoQuestsManager.Instance.UpdateAllQuests();
        //Track quest center view
        SytezoQuestsManager.Instance.ViewQuestCenter();
        _dailyQuests = new List<QuestViewData>(QuestCenterController.instance.DailyQuestList);

        // Each call appends one container under the content transform, so the daily container
        // comes before the lifetime one among the content's children.
        if (QuestCenterController.instance.IsDailyQuestUnlocked() && _dailyQuests.Count > 0)
        {
            //MARK: Shows daily quests on screen
            CheckAndShowQuestContainerPanels(_dailyQuests, true);
        }

        _lifetimeQuests = new List<QuestViewData>(QuestCenterController.instance.LifeTimeQuestList);
        if (_lifetimeQuests.Count > 0)
        {
            CheckAndShowQuestContainerPanels(_lifetimeQuests);
        }

        // Moving the empty panel to the last sibling keeps it after the containers just added; the
        // layout is rebuilt at once so sizes are correct in this frame.
        _emptyPanel.SetAsLastSibling();
        //Update content of the screen
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentTransform);

        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<QuestCenterScreenV2>(PSUtil.GetCurrentTimestamp(), false);
        Track.TrackCounter("main", "footer", "quest_center", "view", "footer", "", "", "", "");
    }

    /// <summary>
    /// Check and creates an instance of  panels among Daily quests, Life time quests
    /// </summary>
    private void CheckAndShowQuestContainerPanels(List<QuestViewData> questList, bool isDailyQuestList = false)
    {
        // One container per list: it receives the whole list and the daily flag through Init.
        GameObject questContainerObject = Instantiate(_questPanelContainerPrefab.GetAsset(), _contentTransform);
        QuestPanelContainerV2 questContainer = questContainerObject.GetComponent<QuestPanelContainerV2>();
        questContainer.Init(questList, isDailyQuestList);
    }
}
