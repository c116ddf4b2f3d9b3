/*
 * Renders a single quest row in the quest center and reacts to quest events for that row. Init
 * takes a QuestViewData and runs the setup steps that style the background, description, icon,
 * progress bar, reward button, expiry timer and click handler. Clicking the row looks up a list of
 * action names for the quest type and calls the matching public static methods by reflection.
 * Those methods fire the shared static PlayPanelAction, and the live panel whose quest id matches
 * plays the fly-out animation and destroys itself. A claim plays a coin burst, then either
 * re-initialises the panel with newly fetched data or hides it.
 */
using common_infra.Unity.Sytezo;
using common_infra.Unity.Sytezo.DataModels;
using DG.Tweening;
using Newtonsoft.Json;
using WELREREN;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class QuestCenterPanel : MonoBehaviour
{
	private const string COMPLETED_QUEST_BUTTON_SPRITE = "OvalButtonWithShadow";

	private const string IN_PROGRESS_QUEST_BUTTON_SPRITE = "OvalOutlined";

	private static readonly Color32 IN_PROGRESS_QUEST_BUTTON_COLOR = new Color32(208, 210, 255, 255);

	private static readonly Color32 COMPLETED_QUEST_BUTTON_SPRITE_COLOR_TOP = new Color32(50, 212, 122, 255);

	private static readonly Color32 COMPLETED_QUEST_BUTTON_SPRITE_COLOR_BOTTOM = new Color32(2, 153, 81, 255);
	private static readonly Color32 COLOR_WHITE = new Color32(255, 255, 255, 255);
	private static readonly Color32 COLOR_FACEBOOK = new Color32(34, 72, 180, 255);
	private static readonly Color32 COLOR_MESSENGER = new Color32(74, 120, 246, 255);

	private static readonly Color32 REWARD_TEXT_IN_PROGRESS_COLOR = new Color32(74, 74, 132, 255);
	private static readonly Color32 PANEL_BG_COLOR_NORMAL = new Color32(251, 251, 253, 255);
	private static readonly Color32 PANEL_BG_COLOR_COMPLETED = new Color32(253, 246, 210, 255);
	private const float DESCRIPTION_BOX_HEIGHT_WITH_PROGRESS_BAR = 50f;
	private const float DESCRIPTION_BOX_HEIGHT_WITHOUT_PROGRESS_BAR = 129f;

	private const float TIME_FOR_COIN_BURST_ANIMATION = 0.75f;

	private const float FADE_MIN = 0f;

	private const string REWARDS_VALUE_TEXT = "{REWARD}<size=45><sprite index=2></size>";

	private static readonly Vector3 BIG_SCALE = new Vector3(1.05f, 1.05f, 1f);

	private static readonly Vector3 SMALL_SCALE = new Vector3(0.8f, 0.8f, 1f);

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField]
	private QuestCenterPanelStruct _questCenterPanelStruct;

	[Space]
	[Header("PREFAB REFERENCES")]
	private GameObject overlayImagePrefab;
	public GameObject QuestOverlayAnimPrefabGetter
	{
		get
		{
			// The prefab is loaded on first use and cached, so later animations reuse the same
			// asset.
			if (overlayImagePrefab == null)
			{
				overlayImagePrefab = (GameObject)WordOnAssetLoader.LoadAsset(overlayImagePrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "QuestCenterOverlayImage", "questcenter", false);
			}
			return overlayImagePrefab;
		}
	}

	private QuestViewData _questData;

	private QuestTypes _questType;

	/// <summary>
	/// Latest quest data pushed by OnNewQuestDataFetched; OnCoinAnimComplete uses it once and then
	/// clears it.
	/// </summary>
	private QuestViewData _newQuestData;

	private bool _panelAnimInProgress;

	private Sprite _defaultIconContainerSprite;

	private Color _defaultIconContainerColor;

	/// <summary>
	/// Static, so while any panel's coin burst is running, every panel ignores claim clicks.
	/// </summary>
	private static bool _claimInProgress;

	/// <summary>
	/// One static delegate is shared by all panels; each panel adds its PlayPanelAnimation here,
	/// and only the panel whose quest id matches the argument reacts.
	/// </summary>
	private static Action<string> PlayPanelAction;

	private void Awake()
	{
		QuestEvents.OnQuestClaimed += OnQuestClaimed;
		QuestEvents.OnNewQuestDataFetched += OnNewQuestDataFetched;
		QuestEvents.OnQuestComplete += OnQuestComplete;
		// The default container sprite and colour are cached so that SetupIcon can restore them on
		// a panel that earlier showed a game icon through SetGameIconSprite.
		_defaultIconContainerSprite = _questCenterPanelStruct.questIconContainerImage.sprite;
		_defaultIconContainerColor = _questCenterPanelStruct.questIconContainerImage.color;
		PlayPanelAction = (Action<string>)Delegate.Combine(PlayPanelAction, new Action<string>(PlayPanelAnimation));
	}

	private void OnQuestComplete(QuestUpdateData questUpdateData)
	{
		if (questUpdateData.questId.Equals(_questData.questId) && questUpdateData.questType == _questData.questType)
		{
			// Progress, status, reward, description and custom data come from the update, while
			// bucket, expiry, icon URL and the daily and cross-promo flags are carried over from
			// the current data.
			QuestViewData questData = new QuestViewData();
			questData.bucket = _questData.bucket;
			questData.custom = questUpdateData.custom;
			questData.description = questUpdateData.description;
			questData.expiry = _questData.expiry;
			questData.status = questUpdateData.status;
			questData.coinReward = questUpdateData.coinReward;
			questData.curProgress = questUpdateData.curProgress;
			questData.iconUrl = _questData.iconUrl;
			questData.questId = questUpdateData.questId;
			questData.questType = questUpdateData.questType;
			questData.reqProgress = questUpdateData.reqProgress;
			questData.isDailyQuest = _questData.isDailyQuest;
			questData.isXpromoQuest = _questData.isXpromoQuest;
			Init(questData);
		}
	}

	public void Init(QuestViewData questData)
	{
		if (questData == null)
		{
			Exception exception = new Exception("Exception in init of quest center panel");
			PSGameUtil.LogException("QuestCenterPanel", "Init", "Updated Quest data is null : Issue in init of quest center panel,for data => " + _questData.ToString(), exception);
		}
		_questData = questData;
		// The quest type string has to match a QuestTypes member name exactly; the parsed value
		// keys the icon and click-action maps.
		_questType = (QuestTypes)Enum.Parse(typeof(QuestTypes), _questData.questType);
		SetupPanelColor();
		SetupDescription();
		SetupIcon();
		SetupProgressBar();
		SetupRewardButton();
		CheckAndShowTimerOnQuestPanel();
		CheckAndAssignClickMethod();
	}

	private void SetupPanelColor()
	{
		_questCenterPanelStruct.questPanelBgImage.color = (Color)((_questData.status != 2) ? PANEL_BG_COLOR_NORMAL : PANEL_BG_COLOR_COMPLETED);
	}

	private void SetupDescription()
	{
		_questCenterPanelStruct.descriptionText.text = _questData.description;
		// The description box is 50 high when the progress bar is visible and grows to 129 to use
		// the freed space when it is hidden.
		float y = 50f;
		if (!CanShowProgressBar())
		{
			y = 129f;
		}
		_questCenterPanelStruct.descriptionTextRT.sizeDelta = new Vector2(_questCenterPanelStruct.descriptionTextRT.sizeDelta.x, y);
	}

	/// <summary>
	/// Besides answering, this sets the progress bar's active state, so each call also shows or
	/// hides the bar.
	/// </summary>
	private bool CanShowProgressBar()
	{
		int reqProgress = _questData.reqProgress;
		// reqProgress 0 hides the bar, which also keeps SetupProgressBar from dividing by zero.
		// The three types below also hide the bar and return false.
		if (reqProgress == 0)
		{
			_questCenterPanelStruct.questProgressBar.gameObject.SetActive(false);
			return false;
		}
		if (_questType == QuestTypes.fbConnect || _questType == QuestTypes.installGame || _questType == QuestTypes.inviteFbMessenger)
		{
			_questCenterPanelStruct.questProgressBar.gameObject.SetActive(false);
			return false;
		}
		_questCenterPanelStruct.questProgressBar.gameObject.SetActive(true);
		return true;
	}

	private void SetupIcon()
	{
		// Looked up before the branch; only the non-installGame path uses it.
		string sprite = QuestConstants.QUEST_TYPE_TO_SPRITE_MAP[_questType];
		if (_questType == QuestTypes.installGame)
		{
			string gameIconKeyFromURL = GetGameIconKeyFromURL();
			Sprite gameIconFromSpriteMap = ImageDataSet.imageDataSet.GetGameIconFromSpriteMap(gameIconKeyFromURL);
			if (gameIconFromSpriteMap == null)
			{
				string base64StringDataForGameIcon = ImageDataSet.imageDataSet.GetBase64StringDataForGameIcon(gameIconKeyFromURL);
				if (string.IsNullOrEmpty(base64StringDataForGameIcon))
				{
					StartCoroutine(ConnectionWrapper.Conn.DownloadTexture(_questData.iconUrl, OnGameIconDownloaded));
				}
				else
				{
					byte[] data = Convert.FromBase64String(base64StringDataForGameIcon);
					// LoadImage replaces the 128x128 placeholder size with the decoded image's
					// size, so the sprite rect below uses the real dimensions.
					Texture2D texture2D = new Texture2D(128, 128, TextureFormat.ARGB32, false);
					ImageConversion.LoadImage(texture2D, data);
					gameIconFromSpriteMap = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
					SetGameIconSprite(gameIconFromSpriteMap);
				}
			}
			else
			{
				SetGameIconSprite(gameIconFromSpriteMap);
			}
		}
		else
		{
			_questCenterPanelStruct.questIcon.gameObject.SetActive(true);
			_questCenterPanelStruct.questIconContainerImage.sprite = _defaultIconContainerSprite;
			_questCenterPanelStruct.questIconContainerImage.color = _defaultIconContainerColor;
			if (_questType == QuestTypes.fbConnect)
			{
				_questCenterPanelStruct.questIconContainerImage.color = (Color)COLOR_FACEBOOK;
			}
			else if (_questType == QuestTypes.inviteFbMessenger)
			{
				_questCenterPanelStruct.questIconContainerImage.color = (Color)COLOR_MESSENGER;
			}
			// An empty sprite name falls back to the "qc_1" icon.
			if (sprite == "")
			{
				sprite = "qc_1";
			}
			_questCenterPanelStruct.questIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(sprite, true);
		}
	}

	private void SetGameIconSprite(Sprite gameIconSprite)
	{
		// The game icon fills the container, so the foreground icon is hidden and the tint is
		// reset to white to keep the icon's own colours.
		_questCenterPanelStruct.questIcon.gameObject.SetActive(false);
		_questCenterPanelStruct.questIconContainerImage.color = (Color)COLOR_WHITE;
		_questCenterPanelStruct.questIconContainerImage.sprite = gameIconSprite;
	}

	private void OnGameIconDownloaded(Texture2D texture)
	{
		Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		SetGameIconSprite(sprite);
		// Both the base64 PNG and the sprite are stored under the URL key, so the next SetupIcon
		// for this game finds the sprite without downloading.
		SaveGameIconLocally(texture, GetGameIconKeyFromURL(), sprite);
	}

	private string GetGameIconKeyFromURL()
	{
		// The key is the icon URL with its fixed prefix and ".png" removed, so only the varying
		// part of the file name is left.
		string iconKey = _questData.iconUrl;
		iconKey = iconKey.Replace("https://quests.example/misc_web_server/quests/images/icons/icon_", "");
		iconKey = iconKey.Replace(".png", "");
		return iconKey;
	}

	private void SaveGameIconLocally(Texture2D texture, string key, Sprite sprite)
	{
		byte[] buffer = texture.EncodeToPNG();
		string data = Convert.ToBase64String(buffer);
		ImageDataSet.imageDataSet.AddGameIconImage(key, data);
		ImageDataSet.imageDataSet.AddGameIconSprite(key, sprite);
	}

	private void SetupRewardButton()
	{
		// A daily quest with status 3 hides the reward button and shows only a tick mark.
		if (_questData.isDailyQuest && _questData.status == 3)
		{
			_questCenterPanelStruct.rewardButton.gameObject.SetActive(false);
			_questCenterPanelStruct.dailyQuestTickObj.SetActive(true);
			return;
		}
		_questCenterPanelStruct.dailyQuestTickObj.SetActive(false);
		bool showJewelNotif = false;
		string sprite = "";
		Color32 color = COLOR_WHITE;
		// While active is true the whole row takes clicks; when false, the row stops catching
		// raycasts and the reward button takes them instead, wired to ClaimButtonClicked.
		bool active = true;
		switch (_questData.status)
		{
		case 0:
		case 1:
			_questCenterPanelStruct.rewardButtonWelreRenGradient.enabled = false;
			sprite = "OvalOutlined";
			_questCenterPanelStruct.rewardButtonImage.color = (Color)IN_PROGRESS_QUEST_BUTTON_COLOR;
			color = REWARD_TEXT_IN_PROGRESS_COLOR;
			break;
		// Status 2 gets the green gradient, the jewel notification and white reward text.
		case 2:
			_questCenterPanelStruct.rewardButtonWelreRenGradient.enabled = true;
			sprite = "OvalButtonWithShadow";
			_questCenterPanelStruct.rewardButtonImage.color = (Color)COLOR_WHITE;
			_questCenterPanelStruct.rewardButtonWelreRenGradient.color1 = (Color)COMPLETED_QUEST_BUTTON_SPRITE_COLOR_TOP;
			_questCenterPanelStruct.rewardButtonWelreRenGradient.color2 = (Color)COMPLETED_QUEST_BUTTON_SPRITE_COLOR_BOTTOM;
			showJewelNotif = true;
			color = COLOR_WHITE;
			active = false;
			break;
		case 3:
			sprite = "OvalOutlined";
			active = false;
			break;
		}
		_questCenterPanelStruct.rewardButtonImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(sprite, false);
		// The coin amount is put into the template before the coin sprite; a reward of 50 gives
		// "50<size=45><sprite index=2></size>".
		_questCenterPanelStruct.rewardValueText.text = "{REWARD}<size=45><sprite index=2></size>".Replace("{REWARD}", _questData.coinReward.ToString());
		_questCenterPanelStruct.rewardButtonJewelNotif.SetActive(showJewelNotif);
		_questCenterPanelStruct.rewardValueText.color = (Color)color;
		_questCenterPanelStruct.qcPanelButton.GetComponent<WELRERENImage>().raycastTarget = active;
		_questCenterPanelStruct.rewardButtonImage.raycastTarget = !active;
		if (!active)
		{
			// Listeners are cleared first so that calling Init again on the same panel does not
			// stack claim handlers.
			_questCenterPanelStruct.rewardButton.onClick.RemoveAllListeners();
			_questCenterPanelStruct.rewardButton.onClick.AddListener(ClaimButtonClicked);
		}
	}

	private void OnQuestClaimed(string questId)
	{
		if (questId.Equals(_questData.questId))
		{
			PlayCoinsAnimation();
		}
	}

	private void OnNewQuestDataFetched(QuestViewData questData)
	{
		_newQuestData = questData;
	}

	private void PlayCoinsAnimation()
	{
		_claimInProgress = true;
		// Burst lasts 0.75 seconds and starts at the reward coin's position; OnCoinAnimComplete
		// runs when it ends.
		CoinsCounter.RaiseCoinBurstAnimation(_questData.coinReward, _questCenterPanelStruct.rewardCoinTransform.position, null, OnCoinAnimComplete, true, 0.75f);
	}

	private void OnCoinAnimComplete()
	{
		// With no fetched data, or when the fetched data is the same non-daily quest again, the
		// row is hidden; otherwise the panel is reused for the new quest and the pending data is
		// cleared.
		if (_newQuestData == null || (!_newQuestData.isDailyQuest && _newQuestData.questId == _questData.questId))
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			Init(_newQuestData);
			_newQuestData = null;
		}
		_claimInProgress = false;
		// The quest list is requested again after each claim animation.
		SytezoQuestsManager.Instance.GetQuestList();
	}

	private void ClaimButtonClicked()
	{
		if (_claimInProgress)
		{
			return;
		}
		// "dq" tags daily quests and "lq" all others in the claim counter.
		string type_of_quest = (_questData.isDailyQuest ? "dq" : "lq");
		Track.TrackCounter("main", "footer", "quest_center", "claim", type_of_quest, _questData.questId);
		SytezoQuestsManager instance = SytezoQuestsManager.Instance;
		List<string> list = new List<string>();
		list.Add(_questData.questId);
		instance.ClaimQuests(list);
	}

	private void SetupProgressBar()
	{
		if (!CanShowProgressBar())
		{
			return;
		}
		// Reached only when reqProgress is nonzero, so the division below is defined.
		int reqProgress = _questData.reqProgress;
		int curProgress = _questData.curProgress;
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("<size=116>");
		stringBuilder.Append(curProgress);
		stringBuilder.Append("</size>");
		stringBuilder.Append("<size=103>");
		stringBuilder.Append("/");
		stringBuilder.Append(reqProgress);
		stringBuilder.Append("</size>");
		_questCenterPanelStruct.progressText.text = stringBuilder.ToString();
		// Integer percentage, rounded down: 3 of 7 gives 300 / 7 = 42.
		int fillAmount = curProgress * 100 / reqProgress;
		_questCenterPanelStruct.questProgressBar.SetFillAmount(fillAmount);
	}

	private void CheckAndShowTimerOnQuestPanel()
	{
		// The timer is shown for non-daily quests with a positive expiry; daily quests show their
		// shared countdown in QuestPanelContainer instead.
		if (!_questData.isDailyQuest && _questData.expiry > 0 && (_questData.status != 3 || !(_questData.status == 2)))
		{
			_questCenterPanelStruct.timer.SetActive(true);
			bool forceHundredFormat = false;
			_questCenterPanelStruct.timerText.text = TimeManager.Instance.GetTimeRemainingFormatted(TimeManager.TimerFormat.HM, _questData.expiry, true, forceHundredFormat) + " left";
		}
		else
		{
			_questCenterPanelStruct.timer.SetActive(false);
		}
	}

	private void CheckAndAssignClickMethod()
	{
		// Status 2 and 3 rows are not clickable as a whole; status 2 claims go through the reward
		// button.
		if (_questData.status == 3 || _questData.status == 2)
		{
			_questCenterPanelStruct.qcPanelButton.interactable = false;
			return;
		}
		_questCenterPanelStruct.qcPanelButton.interactable = true;
		_questCenterPanelStruct.qcPanelButton.onClick.RemoveAllListeners();
		// RemoveAllListeners above keeps a single handler even when Init is called several times.
		_questCenterPanelStruct.qcPanelButton.onClick.AddListener(delegate
		{
			PerformOnClickFromQuestType();
			SendTracking();
		});
	}

	private void SendTracking()
	{
		Track.TrackCounter("main", "footer", "quest_center", _questData.questId);
	}

	private void PerformOnClickFromQuestType()
	{
		// Each action key maps to the name of a public static method of this class taking the
		// quest id and returning bool; they are tried in list order and the first one returning
		// true stops the loop.
		List<string> actionKeys = QuestConstants.QUEST_TYPE_TO_CLICK_ACTION_MAP[_questType];
		for (int i = 0; i < actionKeys.Count; i++)
		{
			string actionMethodName = QuestConstants.QUEST_ACTION_MAP[actionKeys[i]];
			if ((bool)typeof(QuestCenterPanel).GetMethod(actionMethodName, BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[1] { _questData.questId }))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Opens the first your-move game the current player has accepted; returns false when there is
	/// none, so the next click action is tried.
	/// </summary>
	public static bool OpenFirstGame(string questId = "")
	{
		List<MultiPlayerGame> list = new List<MultiPlayerGame>(MultiplayerGameDataManager.instance.GetYourMoveMpGamesList());
		if (list == null || list.Count == 0)
		{
			return false;
		}
		MultiPlayerGame multiPlayerGame = null;
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			multiPlayerGame = list[i];
			if (multiPlayerGame.CurrentPlayer.AcceptedGame)
			{
				break;
			}
		}
		// After the loop this holds the first accepted game, or the last game when none was
		// accepted, which this check turns into false.
		if (!multiPlayerGame.CurrentPlayer.AcceptedGame)
		{
			return false;
		}
		PlayPanelAction?.Invoke(questId);
		GameEvents.RaiseOnMultiplayerGameClicked(multiPlayerGame);
		return true;
	}

	public static bool StartQuickGame(string questId = "")
	{
		// Starts the panel animation before creating the bot game, and returns true even when no
		// bot is available.
		PlayPanelAction?.Invoke(questId);
		ProfileData randomBotToPlay = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
		if (randomBotToPlay != null)
		{
			string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(randomBotToPlay.RefId);
			MultiPlayerGame.CreateNewGame(randomBotToPlay, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, questId, "quest_center", friendType);
		}
		return true;
	}

	public static bool OpenFacebook(string questId = "")
	{
		FacebookWrappper.Login(true);
		return true;
	}

	public static bool OpenPlaystore(string questId = "")
	{
		SytezoQuestsManager.Instance.XPromoQuestClicked(questId);
		return true;
	}

	public static bool OpenStoreScreen(string questId = "")
	{
		PlayPanelAction?.Invoke(questId);
		UIController.instance.ShowStoreScreen(false, "quest_center");
		return true;
	}

	public static bool OpenHomeScreen(string questId = "")
	{
		PlayPanelAction?.Invoke(questId);
		UIController.instance.ShowHomeScreen();
		return true;
	}

	public static bool OpenFbMessenger(string questId = "")
	{
		// Returning false without a Facebook wrapper lets the next action in the list run.
		if (FacebookWrappper.Wrappper == null)
		{
			return false;
		}
		string @string = PlayerPrefs.GetString("questcenter_screen");
		FacebookWrappper.Wrappper.ShareOnFacebook(@string);
		// The invite is counted toward inviteFbMessenger quests locally and announced through
		// RaiseOnAnyQuestTaskActionDone.
		SytezoQuestsManager.Instance.IncrementActionForQuestType(QuestTypes.inviteFbMessenger.ToString());
		QuestEvents.RaiseOnAnyQuestTaskActionDone();
		return true;
	}

	/// <summary>
	/// Runs on every live panel for each PlayPanelAction call; only the panel whose quest id
	/// matches animates.
	/// </summary>
	private void PlayPanelAnimation(string questId)
	{
		if (!questId.Equals(_questData.questId))
		{
			return;
		}
		// The row is made non-clickable first so that a second tap cannot start the animation
		// twice.
		_questCenterPanelStruct.qcPanelButton.interactable = false;
		_panelAnimInProgress = true;
		StartCoroutine(PlayQuestCenterPanelAnimation());
	}

	private IEnumerator PlayQuestCenterPanelAnimation()
	{
		Transform animationCanvasTransform = ScreenManager.GetAnimationCanvasTransform();
		GameObject overlay = UnityEngine.Object.Instantiate(QuestOverlayAnimPrefabGetter, animationCanvasTransform);
		CanvasGroup overlayCanvasGroup = overlay.GetComponent<CanvasGroup>();
		overlayCanvasGroup.alpha = 0.8f;
		float height = _questCenterPanelStruct.panelRT.rect.height;
		float width = _questCenterPanelStruct.panelRT.rect.width;
		Vector2 top = QuestCenterScreen.topPositionTransform;
		// The panel is moved onto the animation canvas so it draws above the overlay; the size
		// captured before reparenting is written back so the panel keeps its dimensions once taken
		// out of its layout.
		base.transform.SetParent(animationCanvasTransform, true);
		_questCenterPanelStruct.panelRT.sizeDelta = new Vector2(width, height);
		float distanceFromTop = top.y - base.transform.position.y;
		// Target Y is 20% of the way toward the top marker: a panel at y 100 with the top at 600
		// moves to 200.
		float yMovDistance = base.transform.position.y + distanceFromTop * 0.2f;
		Sequence s = DOTween.Sequence();
		// Timeline: scale up over 0.8 seconds, overlay fades out from 0.35 to 0.95, then from 1.3
		// the panel rises, fades and shrinks together, finishing at 1.7.
		s.Insert(0f, _questCenterPanelStruct.panelRT.DOScale(BIG_SCALE, 0.8f));
		s.Insert(0.35f, overlayCanvasGroup.DOFade(0f, 0.6f));
		s.Insert(1.3f, _questCenterPanelStruct.panelRT.DOMoveY(yMovDistance, 0.4f));
		s.Insert(1.3f, _questCenterPanelStruct.canvasGroup.DOFade(0f, 0.4f));
		s.Insert(1.3f, _questCenterPanelStruct.panelRT.DOScale(SMALL_SCALE, 0.4f));
		yield return s.WaitForCompletion();
		_panelAnimInProgress = false;
		// The panel and the overlay are destroyed at the end rather than hidden, so each row
		// animates only once.
		UnityEngine.Object.Destroy(base.gameObject);
		UnityEngine.Object.Destroy(overlay);
	}

	private void OnDestroy()
	{
		QuestEvents.OnQuestClaimed -= OnQuestClaimed;
		QuestEvents.OnNewQuestDataFetched -= OnNewQuestDataFetched;
		QuestEvents.OnQuestComplete -= OnQuestComplete;
		// Delegate.Remove matches on target and method, so the new delegate removes the one this
		// instance added in Awake.
		PlayPanelAction = (Action<string>)Delegate.Remove(PlayPanelAction, new Action<string>(PlayPanelAnimation));
		CancelInvoke();
	}
}
