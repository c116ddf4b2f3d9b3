/*
 * Builds one section of the quest center, either the daily set or the epic set. Init stores a copy
 * of the quest list, sets the title, background colour and the daily countdown, then creates one
 * QuestCenterPanel per quest as a child of this transform. The info button shows a help prompt
 * that is created on first use and reused after that.
 */
using common_infra.Unity.Sytezo.DataModels;
using WELREREN;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanelContainer : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENImage _bgImage;
    [SerializeField] WELRERENText _titleText;
    [SerializeField] WELRERENText _dqTimerText;
    [SerializeField] Transform _promptTranform;

    private const string DAILY_QUESTS = "Daily Quests";
    private const string EPIC_QUESTS = "Epic Quests";

    private static readonly Color32 DAILY_GOALS_COLOR = new Color32(171, 174, 252, 255);
    private static readonly Color32 ACHIEVEMENT_COLOR = new Color32(214, 214, 255, 255);

    /// <summary>
    /// Set by Init; it decides the title, colour and timer, and is also passed to the prompt.
    /// </summary>
    private bool _isDailyQuestContainer;

    /// <summary>
    /// Created on the first info click and kept for reuse by later clicks.
    /// </summary>
    private QuestPrompt _questPrompt;

    private List<QuestViewData> _questList;

    private GameObject _questPanelPrefab;
    private GameObject _questPromptPrefab;

    /// <summary>
    /// Loads the panel prefab from the asset bundle once and returns the cached object after that.
    /// </summary>
    private GameObject QuestPanelPrefabGetter
    {
        get
        {
            if (_questPanelPrefab == null)
            {
                _questPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_questPanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestPanelPrefab", "questcenter", false);
            }
            return _questPanelPrefab;
        }
    }

    private GameObject QuestPromptPrefabGetter
    {
        get
        {
            if (_questPromptPrefab == null)
            {
                _questPromptPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_questPromptPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestPromptPrefab", "questcenter", false);
            }
            return _questPromptPrefab;
        }
    }

    public void Init(List<QuestViewData> questList, bool isDailyQuestPanel)
    {
        _isDailyQuestContainer = isDailyQuestPanel;
        // The list is copied, so later changes to the caller's list do not affect this container.
        _questList = new List<QuestViewData>(questList);
        CheckAndSetTitle();
        CheckAndSetBackgroundImageColor();
        CheckAndSetDailyQuestTimer();
        ShowQuestPanels();
    }

    private void CheckAndSetTitle()
    {
        _titleText.text = _isDailyQuestContainer ? DAILY_QUESTS : EPIC_QUESTS;
    }

    private void CheckAndSetBackgroundImageColor()
    {
        _bgImage.color = _isDailyQuestContainer ? DAILY_GOALS_COLOR : ACHIEVEMENT_COLOR;
    }

    private void CheckAndSetDailyQuestTimer()
    {
        if (_isDailyQuestContainer)
        {
            _dqTimerText.gameObject.SetActive(true);
            _dqTimerText.text = GetDailyQuestRemainigTime();
        }
        else
        {
            _dqTimerText.gameObject.SetActive(false);
        }
    }

    private string GetDailyQuestRemainigTime()
    {
        // Daily quests count down to the end-of-day timestamp, shown as hours and minutes followed
        // by " left".
        return TimeManager.Instance.GetTimeRemainingFormatted(TimeManager.TimerFormat.HM, PSUtil.GetEODTimestamp(), true) + " left";
    }

    private void ShowQuestPanels()
    {
        int count = _questList.Count;
        for (int i = 0; i < count; i++)
        {
            // The panels are created in list order, so the list order sets their order on screen.
            GameObject questPanel = Instantiate(QuestPanelPrefabGetter, transform);
            QuestCenterPanel questCenterPanel = questPanel.GetComponent<QuestCenterPanel>();
            questCenterPanel.Init(_questList[i]);
        }
    }

    public void InfoButtonClicked()
    {
        if (_questPrompt == null)
        {
            // Created under the prompt anchor the first time only, and reused by later clicks.
            GameObject questPromptObj = Instantiate(QuestPromptPrefabGetter, _promptTranform);
            _questPrompt = questPromptObj.GetComponent<QuestPrompt>();
        }
        // The prompt is placed on the anchor's position, then moved onto the animation canvas with
        // its world position kept, so it draws above the scroll content.
        _questPrompt.transform.position = _promptTranform.position;
        _questPrompt.transform.SetParent(ScreenManager.GetAnimationCanvasTransform(), true);
        _questPrompt.gameObject.SetActive(true);
        _questPrompt.Init(_isDailyQuestContainer);
    }
}
