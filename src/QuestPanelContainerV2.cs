/*
 * Builds one quest section from a list of quest view data. Init stores a copy of the list and the
 * daily-or-epic flag, then uses that flag to set the title, background tint and end-of-day timer.
 * It then spawns one QuestCenterPanelV2 under _contentRt for each quest, in list order.
 * InfoButtonClicked later uses the same flag to show a QuestPromptV2, creating one only when none
 * is held.
 */
using System.Collections.Generic;
using WELREREN;
using common_infra.Unity.Sytezo.DataModels;
using TMPro;
using UnityEngine;

public class QuestPanelContainerV2 : MonoBehaviour
{
	private const string DAILY_QUESTS = "DAILY QUESTS";
	private const string EPIC_QUESTS = "EPIC QUESTS";

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField]
	private WELRERENImage _bgImage;
	[SerializeField]
	private WELRERENText _titleText;
	[SerializeField]
	private WELRERENText _dqTimerText;
	[SerializeField]
	private GameObject _dqTimerObj;
	[SerializeField]
	private RectTransform _contentRt;
	[SerializeField]
	private RectTransform _promptTranform;

	private bool _isDailyQuestContainer;
	private List<QuestViewData> _questList;
	private QuestPromptV2 _questPrompt;

	[Space]
	[Header("PREFAB REFERENCES")]
	[SerializeField]
	private ZallaVan.AssetBundleReference<GameObject> _questPanelPrefab;
	[SerializeField]
	private ZallaVan.AssetBundleReference<GameObject> _questPromptPrefab;
	
	private static readonly WELRERENColorInPalette COLOR_DAILY_QUEST = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._9);

	public void Init(List<QuestViewData> questList, bool isDailyQuestPanel)
	{
		_isDailyQuestContainer = isDailyQuestPanel;
		
		// Copying the list means later changes the caller makes to its own list do not alter which
		// quests are shown.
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
		if (_isDailyQuestContainer)
		{
			_bgImage.enabled = true;
			_bgImage.useTheme = true;
			_bgImage.themedColor = COLOR_DAILY_QUEST;
			_bgImage.OnThemedSetup();
		}
		else
		{
			_bgImage.enabled = false;
		}
	}

	private void CheckAndSetDailyQuestTimer()
	{
		if (_isDailyQuestContainer)
		{
			_dqTimerObj.SetActive(true);
			_dqTimerText.text = GetDailyQuestRemainigTime();
		}
		else
		{
			_dqTimerObj.SetActive(false);
		}
	}

	private string GetDailyQuestRemainigTime()
	{
		// The text is the time left until the end-of-day timestamp in the hours-minutes format,
		// with " left" appended.
		return TimeManager.Instance.GetTimeRemainingFormatted(TimeManager.TimerFormat.HMNoSeperator, PSUtil.GetEODTimestamp(), true, false)+ " left";
	}

	private void ShowQuestPanels()
	{
		int questCount = _questList.Count;
		// One panel is created per quest in list order; an empty list creates none.
		for (int index = 0; index < questCount; index++)
		{
			GameObject questPanel = Instantiate(_questPanelPrefab.GetAsset(), _contentRt);
			QuestCenterPanelV2 questEntryPanel = questPanel.GetComponent<QuestCenterPanelV2>();
			questEntryPanel.Init(_questList[index]);
		}
	}

	public void InfoButtonClicked()
	{
		// The prompt destroys itself when disabled, and Unity then compares the destroyed
		// component equal to null, so a prompt that has faded out is created afresh on the next
		// click.
		if (_questPrompt == null)
		{
			GameObject prompt = Instantiate(_questPromptPrefab.GetAsset(), _promptTranform);
			_questPrompt = prompt.GetComponent<QuestPromptV2>();
		}

		RectTransform rt = _questPrompt.GetComponent<RectTransform>();
		// A top-left pivot makes the position set below refer to the prompt's top-left corner, so
		// the prompt hangs below and to the right of _promptTranform.
		RectTransformTool.SetAnchorPreset(rt, RectTransformTool.AnchorPreset.BottomLeft);
		RectTransformTool.SetPivotPreset(rt, RectTransformTool.PivotPreset.TopLeft);
		rt.position = _promptTranform.position;
		
		// Passing true keeps the world position just set while moving the prompt onto the
		// animation canvas.
		_questPrompt.transform.SetParent(ScreenManager.GetAnimationCanvasTransform(), true);

		_questPrompt.gameObject.SetActive(true);
		_questPrompt.Init(_isDailyQuestContainer);
	}
}
