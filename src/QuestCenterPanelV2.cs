/*
 * Drives one quest row in the quest center: Init takes a QuestViewData, parses its type and
 * refreshes the description, icon, progress bar, timer, click handling, reward button and
 * coin-stack art from it. Quest events subscribed in Awake feed the row. A completion update
 * rebuilds the data and calls Init again, a claim for this quest starts a coin burst, and freshly
 * fetched data is held until that burst ends to decide whether the row is redrawn or hidden.
 * Tapping an unfinished quest runs the static action methods at the bottom, found by name through
 * reflection, and stops at the first that returns true. Those actions fire a static delegate that
 * every live panel listens to, and only the panel whose quest id matches flies off screen and
 * destroys itself.
 */
using DG.Tweening;
using ObsaRio.UnityServices.Services.Gamebasis;
using ZallaVan;
using WELREREN;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using common_infra.Unity.Sytezo.DataModels;


public class QuestCenterPanelV2 : MonoBehaviour
{
    //MARK: Constants
    private const float TIME_FOR_COIN_BURST_ANIMATION = 0.75f;

    //Colors
    private static readonly WELRERENColorInPalette REWARD_BUTTON_COLOR_TOP = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
    private static readonly WELRERENColorInPalette REWARD_BUTTON_COLOR_BOTTOM = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
    /// <summary>
    /// Reward value text uses the normal neutral shade until the quest is claimable, then the
    /// completed shade on top of the green gradient built from the two colors above.
    /// </summary>
    private static readonly WELRERENColorInPalette REWARD_VALUE_COLOR_NORMAL = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._2);
    private static readonly WELRERENColorInPalette REWARD_VALUE_COLOR_COMPLETED = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);
    private static readonly Color32 COLOR_WHITE = new Color32(255, 255, 255, 255);

    //Animations
    private static readonly Vector3 BIG_SCALE = new Vector3(1.05f, 1.05f, 1f);
    /// <summary>
    /// The claim fly-out first grows the panel to BIG_SCALE, then shrinks it to SMALL_SCALE while
    /// it moves up and fades to FADE_MIN.
    /// </summary>
    private static readonly Vector3 SMALL_SCALE = new Vector3(0.8f, 0.8f, 1f);
    private const float FADE_MIN = 0f;

    //MARK: GameObject references
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    protected QuestCenterPanelStructV2 _questCenterPanelStruct;
    //MARK: PREFAB References
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField]
    private AssetBundleReference<GameObject> _questOverlayImagePrefab;

    //MARK: Local Variables
    protected QuestViewData QuestData;
    private QuestTypes _questType;
    /// <summary>
    /// Latest data pushed by OnNewQuestDataFetched; it is held until OnCoinAnimComplete decides
    /// whether to re-init with it, then cleared.
    /// </summary>
    private QuestViewData _newQuestData = null;
    private bool _panelAnimInProgress = false;
    /// <summary>
    /// Static, so one flag is shared by every panel: it is set when a coin burst starts and cleared
    /// when it ends, and meanwhile ClaimButtonClicked on any panel returns at once.
    /// </summary>
    protected static bool ClaimInProgress = false;
    /// <summary>
    /// Static multicast delegate that each panel joins in Awake and leaves in OnDestroy; the static
    /// quest actions invoke it with a quest id, every panel receives the call, and
    /// PlayPanelAnimation filters by id.
    /// </summary>
    private static Action<string> PlayPanelAction;

    //MARK: MonoBehaviour Functions
    private void Awake()
    {
        // These handlers are attached before Init runs and all read QuestData; OnDestroy removes
        // each one.
        QuestEvents.OnQuestClaimed += OnQuestClaimed;
        QuestEvents.OnNewQuestDataFetched += OnNewQuestDataFetched;
        QuestEvents.OnQuestComplete += OnQuestComplete;
        PlayPanelAction += new Action<string>(PlayPanelAnimation);
    }

    private void OnQuestComplete(QuestUpdateData questUpdateData)
    {
        // Both the id and the type string must match, so an update for another quest, or for
        // another type with the same id, is ignored.
        if (questUpdateData.questId.Equals(QuestData.questId) && (questUpdateData.questType == QuestData.questType))
        {
            // Fields the update carries (status, progress, reward, description, custom) come from
            // questUpdateData, while bucket, expiry, icon URL and the daily and cross-promo flags
            // are kept from the current data before the whole row is redrawn.
            QuestViewData updatedQuestData = new QuestViewData();
            updatedQuestData.bucket = QuestData.bucket;
            updatedQuestData.custom = questUpdateData.custom;
            updatedQuestData.description = questUpdateData.description;
            updatedQuestData.expiry = QuestData.expiry;
            updatedQuestData.status = questUpdateData.status;
            updatedQuestData.coinReward = questUpdateData.coinReward;
            updatedQuestData.curProgress = questUpdateData.curProgress;
            updatedQuestData.iconUrl = QuestData.iconUrl;
            updatedQuestData.questId = questUpdateData.questId;
            updatedQuestData.questType = questUpdateData.questType;
            updatedQuestData.reqProgress = questUpdateData.reqProgress;
            updatedQuestData.isDailyQuest = QuestData.isDailyQuest;
            updatedQuestData.isXpromoQuest = QuestData.isXpromoQuest;

            Init(updatedQuestData);
        }
    }

    public void Init(QuestViewData questData)
    {
        if (questData == null)
        {
            Exception e = new Exception("Exception in init of quest center panel");
            PSGameUtil.LogException("QuestCenterPanel", nameof(Init), "Updated Quest data is null : Issue in init of quest center panel,for data => " + QuestData.ToString(), e);
        }
        // QuestData must be assigned and the type parsed before the setup calls, since each of
        // them reads these fields.
        QuestData = questData;
        // Enum.Parse throws if questType is not the name of a QuestTypes member.
        _questType = (QuestTypes)(Enum.Parse(typeof(QuestTypes), QuestData.questType));
        SetupDescription();
        SetupIcon();
        SetupProgressBar();
        // Order matters: CheckAndAssignClickMethod disables the panel button for claimed and
        // claimable quests, and SetupRewardButton then re-enables it with ClaimButtonClicked for
        // the claimable case, so swapping them would leave claimable panels unclickable.
        CheckAndShowTimerOnQuestPanel();
        CheckAndAssignClickMethod();
        SetupRewardButton();
        SetupCoinStackImage();
    }

    private void SetupDescription()
    {
        _questCenterPanelStruct.DescriptionText.text = QuestData.description;
    }

    /// <summary>
    /// Returns false when the required progress is zero, which also keeps SetupProgressBar from
    /// dividing by zero, and for the Facebook connect, game install and Messenger invite types,
    /// whose progress is not shown as a count.
    /// </summary>
    private bool CanShowProgressBar()
    {
        int reqProgress = QuestData.reqProgress;
        if (reqProgress == 0)
        {
            _questCenterPanelStruct.ProgressBar.gameObject.SetActive(false);
            return false;
        }
        if ((_questType == QuestTypes.fbConnect || _questType == QuestTypes.installGame) || _questType == QuestTypes.inviteFbMessenger)
        {
            return false;
        }
        return true;
    }

    private void SetupIcon()
    {
        // The dictionary indexer throws if the quest type has no sprite entry, even for
        // installGame, which ignores the name.
        string iconSpriteName = QuestConstants.QUEST_TYPE_TO_SPRITE_MAP_V2[_questType];

        // For game play questType we need to download and show game icon as this changes with every quest
        if (_questType == QuestTypes.installGame)
        {
            // The icon lookup falls back in three steps: the in-memory sprite cache, then a cached
            // base64 PNG decoded into a new texture, then a download whose callback fills both
            // caches.
            string gameIconKey = GetGameIconKeyFromURL();
            Sprite sprite = ImageDataSet.imageDataSet.GetGameIconFromSpriteMap(gameIconKey);
            if (sprite == null)
            {
                string base64String = ImageDataSet.imageDataSet.GetBase64StringDataForGameIcon(gameIconKey);
                if (string.IsNullOrEmpty(base64String))
                {
                    StartCoroutine(ConnectionWrapper.Conn.DownloadTexture(QuestData.iconUrl, OnGameIconDownloaded));
                }
                else
                {
                    byte[] bytes = Convert.FromBase64String(base64String);
                    // The 128x128 size is only a starting size; LoadImage resizes the texture to
                    // the decoded image, and the sprite rect uses the resulting width and height.
                    Texture2D texture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    texture.LoadImage(bytes);
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    SetGameIconSprite(sprite);
                }

            }
            else
            {
                SetGameIconSprite(sprite);
            }

        }
        else
        {
            // An empty map entry falls back to a default icon name, loaded from the questcenterv2
            // bundle like the others.
            if (iconSpriteName == "")
            {
                iconSpriteName = "Quest_Icon_05";
            }

            Sprite sp = null;

            _questCenterPanelStruct.QuestIcon.sprite = (Sprite)WordOnAssetLoader.LoadAsset(sp,
                PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                iconSpriteName, "questcenterv2", true);
        }
    }

    private void SetupProgressBar()
    {
        if (!CanShowProgressBar())
        {
            _questCenterPanelStruct.ProgressBar.gameObject.SetActive(false);
            return;
        }
        else
        {
            // The bar is re-activated because an earlier Init for this panel may have hidden it.
            _questCenterPanelStruct.ProgressBar.gameObject.SetActive(true);
        }

        int reqProgress = QuestData.reqProgress;
        int curProgress = QuestData.curProgress;

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(curProgress);
        stringBuilder.Append("/");
        stringBuilder.Append(reqProgress);

        _questCenterPanelStruct.ProgressText.text = stringBuilder.ToString();

        //Setting up progress bar fill amount
        int progressPercent = (curProgress * 100) / reqProgress;
        _questCenterPanelStruct.ProgressBar.SetFillAmount(progressPercent);
    }

    private void SetupRewardButton()
    {
        //Check if we need a green buttons
        if (QuestData.isDailyQuest && QuestData.status == 3)
        {
            _questCenterPanelStruct.RewardValueText.gameObject.SetActive(false);
            _questCenterPanelStruct.RewardCoinTransform.gameObject.SetActive(false);
            _questCenterPanelStruct.DailyQuestTickObj.gameObject.SetActive(true);
            _questCenterPanelStruct.RewardSectionPsTrueShadow.enabled = false;
            _questCenterPanelStruct.RewardButtonWelrerenGradient.enabled = false;
            _questCenterPanelStruct.ClaimText.SetActive(false);
        }
        else
        {
            _questCenterPanelStruct.DailyQuestTickObj.gameObject.SetActive(false);
            var textColorInPalette = REWARD_VALUE_COLOR_NORMAL;
            bool isButtonClickEnabled = false;
            bool canAnswerRaycast = true;
            bool isClaimable = false;
            bool canShowShadow = false;
            // Status 0 and 1 give a plain white button. Status 2 (claimable) gives the green
            // gradient plus claim text, shadow and a clickable button. Status 3 only turns off
            // raycasts on the panel and leaves the other styling as it was.
            switch (QuestData.status)
            {
                case 0:
                case 1:
                    _questCenterPanelStruct.RewardButtonWelrerenGradient.enabled = false;
                    _questCenterPanelStruct.RewardButtonImage.color = COLOR_WHITE;
                    textColorInPalette = REWARD_VALUE_COLOR_NORMAL;
                    break;
                case 2:
                    _questCenterPanelStruct.RewardButtonWelrerenGradient.enabled = true;
                    _questCenterPanelStruct.RewardButtonImage.color = COLOR_WHITE;
                    _questCenterPanelStruct.RewardButtonWelrerenGradient.m_Color1_In_Palette = REWARD_BUTTON_COLOR_TOP;

                    _questCenterPanelStruct.RewardButtonWelrerenGradient.m_Color2_In_Palette = REWARD_BUTTON_COLOR_BOTTOM;
                    textColorInPalette = REWARD_VALUE_COLOR_COMPLETED;
                    isClaimable = true;
                    canShowShadow = true;
                    isButtonClickEnabled = true;
                    break;
                case 3:
                    canAnswerRaycast = false;
                    break;
            }

            _questCenterPanelStruct.RewardValueText.text = QuestData.coinReward.ToString();
            _questCenterPanelStruct.RewardValueText.themedColor = textColorInPalette;
            _questCenterPanelStruct.RewardValueText.OnThemedSetup();

            //Button States
            _questCenterPanelStruct.QcPanelButton.GetComponent<WELRERENImage>().raycastTarget = canAnswerRaycast;
            _questCenterPanelStruct.RewardButtonImage.raycastTarget = isButtonClickEnabled;

            //Listeners for buttons
            if (isButtonClickEnabled)
            {
                //Claim on button click
                _questCenterPanelStruct.RewardButton.onClick.RemoveAllListeners();
                _questCenterPanelStruct.RewardButton.onClick.AddListener(ClaimButtonClicked);

                //Claim on panel click as well
                _questCenterPanelStruct.QcPanelButton.interactable = true;
                _questCenterPanelStruct.QcPanelButton.onClick.RemoveAllListeners();
                _questCenterPanelStruct.QcPanelButton.onClick.AddListener(ClaimButtonClicked);
            }
            _questCenterPanelStruct.ClaimText.SetActive(isClaimable);

            //Shows shadow only when Claim button is visible
            _questCenterPanelStruct.RewardSectionPsTrueShadow.enabled = canShowShadow;
            // Claimable quests never show the expiry timer, even if CheckAndShowTimerOnQuestPanel
            // turned it on.
            if (isClaimable)
            {
                _questCenterPanelStruct.Timer.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Only sends the claim request. The coin burst starts later, when OnQuestClaimed reports this
    /// quest id, and ClaimInProgress is set at that point rather than here.
    /// </summary>
    public virtual void ClaimButtonClicked()
    {
        //Here we check if claim is in progress and discard new claim requests
        if (ClaimInProgress)
        {
            return;
        }

        string isDaily = QuestData.isDailyQuest ? "dq" : "lq";
        Track.TrackCounter("main", "footer", "quest_center", "claim", isDaily, QuestData.questId, "", "", "");

        SytezoQuestsManager.Instance.ClaimQuests(new List<string>(){ QuestData.questId });
    }

    private void CheckAndShowTimerOnQuestPanel()
    {
        //Show timer only for non-daily quests with an expiry that are neither claimed nor claimable.
        bool shouldIShowTimer = (!QuestData.isDailyQuest) && (QuestData.expiry > 0) && (!(QuestData.status == 3 || QuestData.status == 2));
        if (shouldIShowTimer)
        {
            _questCenterPanelStruct.Timer.SetActive(true);
            bool isLowerCaseTimer = false;
            // Formats the time remaining until expiry as hours and minutes and appends " left".
            _questCenterPanelStruct.TimerText.text = TimeManager.Instance.GetTimeRemainingFormatted(TimeManager.TimerFormat.HM, QuestData.expiry, true, isLowerCaseTimer) + " left";
        }
        else
        {
            _questCenterPanelStruct.Timer.SetActive(false);
        }
    }

    protected virtual void CheckAndAssignClickMethod()
    {
        if (QuestData.status == 3 || QuestData.status == 2)
        {
            //In case the quest is claimed or claimable - disable the panel click
            _questCenterPanelStruct.QcPanelButton.interactable = false;
        }
        else
        {
            _questCenterPanelStruct.QcPanelButton.interactable = true;
            _questCenterPanelStruct.QcPanelButton.onClick.RemoveAllListeners();
            // The tap first runs the quest type's action chain, then logs the tap with the quest
            // id.
            _questCenterPanelStruct.QcPanelButton.onClick.AddListener(() =>
            {
                PerformOnClickFromQuestType();
                SendTracking();
            });
        }
    }

    private void PerformOnClickFromQuestType()
    {
        // Fetch click actions based on Quest type
        List<string> clickActions = QuestConstants.QUEST_TYPE_TO_CLICK_ACTION_MAP[_questType];
        // Iterate through the list until we get a true value for any of the methods
        for (int i = 0; i < clickActions.Count; i++)
        {
            string actionQuestName = QuestConstants.QUEST_ACTION_MAP[clickActions[i]];
            MethodInfo method = null;
            // Experiments.ReflectionOpts picks how the method is found: 0 uses GetMethod on this
            // class with public static binding, and any other value goes through
            // ReflectionHandler.
            if (Experiments.ReflectionOpts == 0)
            {
                Type type = typeof(QuestCenterPanelV2);
                method = type.GetMethod(actionQuestName, BindingFlags.Public | BindingFlags.Static);
            }
            else
            {
                method = ReflectionHandler.GetPublicMethodInfo(nameof(QuestCenterPanelV2), actionQuestName, true, true);
            }
            // Each action is a public static method of this class that takes a quest id and
            // returns bool, so the map's names must match those methods exactly. For example, if
            // the list named OpenFirstGame then StartQuickGame and the player had no accepted
            // game, OpenFirstGame would return false and StartQuickGame would run.
            if ((bool)method.Invoke(null, new object[] { QuestData.questId }))
            {
                break;
            }
        }
    }

    private void SendTracking()
    {
        //Send button click for quest center panel
        Track.TrackCounter("main", "footer", "quest_center", QuestData.questId, "", "", "", "", "");
    }

    private void SetupCoinStackImage()
    {
        string coinStackSpriteString = GetCoinStackSpriteName();
        _questCenterPanelStruct.CoinStackImage.sprite = (Sprite)WordOnAssetLoader.LoadAsset(_questCenterPanelStruct.CoinStackImage.sprite,
            PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            coinStackSpriteString, "artbundlev2", true);
    }

    /// <summary>
    /// Buckets by reward: up to 100 gives Coin_Stack_1, 101 to 500 gives Coin_Stack_2, 501 to 999
    /// gives Coin_Stack_3, and 1000 and above gives Coin_Stack_4. For example, 250 coins maps to
    /// Coin_Stack_2. Every int falls in one bucket, so the empty default is never returned.
    /// </summary>
    private string GetCoinStackSpriteName()
    {
        int numberOfCoins = QuestData.coinReward;
        string spriteName = "";
        if (numberOfCoins <= 100)
        {
            spriteName = "Coin_Stack_1";
        }
        else if (numberOfCoins >= 101 && numberOfCoins <= 500)
        {
            spriteName = "Coin_Stack_2";
        }
        else if (numberOfCoins >= 501 && numberOfCoins <= 999)
        {
            spriteName = "Coin_Stack_3";
        }
        else if (numberOfCoins >= 1000)
        {
            spriteName = "Coin_Stack_4";
        }
        return spriteName;
    }

    //MARK: Events to reload quests
    private void OnQuestClaimed(string questId)
    {
        // Every panel receives every claim event; only the one showing the claimed quest plays the
        // burst.
        if (questId.Equals(QuestData.questId))
        {
            PlayCoinsAnimation();
        }
    }
    private void OnNewQuestDataFetched(QuestViewData questData)
    {
        // The data is only stored here and is applied when the running coin animation finishes.
        _newQuestData = questData;
    }

    //MARK: Coins reward animation on claim
    private void PlayCoinsAnimation()
    {
        // Blocks further claims on all panels until OnCoinAnimComplete clears the flag; the burst
        // starts at the reward coin icon and uses TIME_FOR_COIN_BURST_ANIMATION.
        ClaimInProgress = true;
        CoinsCounter.RaiseCoinBurstAnimation(
                            QuestData.coinReward,
                            _questCenterPanelStruct.RewardCoinTransform.position,
                            null, OnCoinAnimComplete, true,
                            TIME_FOR_COIN_BURST_ANIMATION, false, 150f
                            );
    }

    public virtual void OnCoinAnimComplete()
    {
        // The row hides when no fresh data has arrived or when the fresh data is still the same
        // non-daily quest; otherwise Init redraws it with the fresh data, which is then cleared.
        if (_newQuestData == null || ((!_newQuestData.isDailyQuest) && (_newQuestData.questId == QuestData.questId)))
        {
            gameObject.SetActive(false);
        }
        else
        {
            Init(_newQuestData);
            _newQuestData = null;
        }
        // The flag is cleared and a new list is requested in both branches, after the row has been
        // hidden or redrawn.
        ClaimInProgress = false;
        SytezoQuestsManager.Instance.GetQuestList();
    }

    /// <summary>
    /// Download callback: shows the icon at once and stores it under the key derived from the URL,
    /// so later Init calls find it in the cache.
    /// </summary>
    private void OnGameIconDownloaded(Texture2D texture)
    {
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        SetGameIconSprite(sprite);
        SaveGameIconLocally(texture, GetGameIconKeyFromURL(), sprite);
    }

    private string GetGameIconKeyFromURL()
    {
        // Strips a fixed CDN path prefix and the .png extension, leaving the icon's file-name part
        // as the cache key; a URL with any other prefix keeps everything except the .png text.
        string gameIconKey = QuestData.iconUrl;
        gameIconKey = gameIconKey.Replace("https://cdn.example/misc_web_server/quests/images/icons/icon_", "");
        gameIconKey = gameIconKey.Replace(".png", "");

        return gameIconKey;
    }

    private void SetGameIconSprite(Sprite gameIconSprite)
    {
        _questCenterPanelStruct.QuestIcon.sprite = gameIconSprite;
    }

    private void SaveGameIconLocally(Texture2D texture, string key, Sprite sprite)
    {
        // Both forms are stored: the PNG as base64 for the string cache and the sprite for the
        // in-memory map that SetupIcon checks first.
        byte[] bytes = texture.EncodeToPNG();
        string base64String = Convert.ToBase64String(bytes);

        ImageDataSet.imageDataSet.AddGameIconImage(key, base64String);
        ImageDataSet.imageDataSet.AddGameIconSprite(key, sprite);
    }


    //MARK: Quest center panel animation on claim
    private void PlayPanelAnimation(string questId)
    {
        //Check if current quest claimed is not same as this panel's quest id, return
        if (!questId.Equals(QuestData.questId))
        {
            return;
        }
        // Taps are blocked for the rest of the panel's life, since the animation ends by
        // destroying it.
        _questCenterPanelStruct.QcPanelButton.interactable = false;
        _panelAnimInProgress = true;
        StartCoroutine(PlayQuestCenterPanelAnimation());
    }

    private IEnumerator PlayQuestCenterPanelAnimation()
    {
        Transform animationCanvasTransform = ScreenManager.GetAnimationCanvasTransform();
        // The overlay is created on the animation canvas first, and the panel is reparented there
        // afterwards; SetParent appends it as the last child, so it draws above the overlay, which
        // starts at 0.8 alpha.
        GameObject overlay = Instantiate(_questOverlayImagePrefab.GetAsset(), animationCanvasTransform);
        CanvasGroup overlayCanvasGroup = overlay.GetComponent<CanvasGroup>();
        overlayCanvasGroup.alpha = 0.8f;

        float height = _questCenterPanelStruct.PanelRt.rect.height;
        float width = _questCenterPanelStruct.PanelRt.rect.width;

        Vector3 top = Constants.VECTOR3_ONE;

        // worldPositionStays true keeps the panel in place on screen as it leaves its layout, and
        // sizeDelta is then set to the measured width and height so it keeps its size outside that
        // layout.
        transform.SetParent(animationCanvasTransform, true);

        _questCenterPanelStruct.PanelRt.sizeDelta = new Vector2(width, height);

        // The target y is 20% of the way from the current y toward top.y: from y 0.5 with top.y 1,
        // the distance is 0.5 and the target is 0.6.
        float distanceFromTop = (top.y - transform.position.y);
        float yMovDistance = transform.position.y + (distanceFromTop * 0.2f);

        // Timeline: from 0 to 0.8 s the panel grows to BIG_SCALE; from 0.35 to 0.95 s the overlay
        // fades out; from 1.3 to 1.7 s the panel moves up, fades and shrinks together.
        Sequence s = DOTween.Sequence();
        s.Insert(0f, _questCenterPanelStruct.PanelRt.DOScale(BIG_SCALE, 0.8f));
        s.Insert(0.35f, overlayCanvasGroup.DOFade(FADE_MIN, 0.6f));
        s.Insert(1.3f, _questCenterPanelStruct.PanelRt.DOMoveY(yMovDistance, 0.4f));
        s.Insert(1.3f, _questCenterPanelStruct.CanvasGroup.DOFade(FADE_MIN, 0.4f));
        s.Insert(1.3f, _questCenterPanelStruct.PanelRt.DOScale(SMALL_SCALE, 0.4f));

        // After the sequence the panel and the overlay are destroyed, and OnDestroy then drops the
        // event and delegate subscriptions.
        yield return s.WaitForCompletion();
        _panelAnimInProgress = false;
        Destroy(gameObject);
        Destroy(overlay);
    }

    //MARK: PLAY BUTTONS ACTIONS
    public static bool OpenFirstGame(string questId = "")
    {
        //Fetch list of multiplayer games
        List<MultiPlayerGame> yourMoveMPGamesList = new List<MultiPlayerGame>(MultiplayerGameDataManager.instance.GetYourMoveMpGamesList());

        //Confirm it's not null and has entries
        if (yourMoveMPGamesList == null || yourMoveMPGamesList.Count == 0)
        {
            return false;
        }

        MultiPlayerGame firstMultiplayerGame = null;
        int yourMoveMpGamesCount = yourMoveMPGamesList.Count;
        //Loop through multiplayer games and confirm that the oldest game that has been accepted is fetched
        for (int i = 0; i < yourMoveMpGamesCount; i++)
        {
            // Walks the list in order and stops at the first game the current player has accepted;
            // if none is accepted, the last game stays selected and the check below returns false.
            firstMultiplayerGame = yourMoveMPGamesList[i];
            if (firstMultiplayerGame.CurrentPlayer.AcceptedGame)
            {
                break;
            }
        }

        //Confirm that the game has been accepted
        if (!firstMultiplayerGame.CurrentPlayer.AcceptedGame)
        {
            return false;
        }

        // The panel fly-out starts only after an accepted game is found, so a false return leaves
        // the panel in place for the next action in the chain.
        PlayPanelAction?.Invoke(questId);
        //Play manual
        GameEvents.RaiseOnMultiplayerGameClicked(firstMultiplayerGame);
        return true;
    }

    public static bool StartQuickGame(string questId = "")
    {
        // Fires the panel animation before looking for a bot and returns true whether or not a bot
        // is found, so no later action in the chain runs.
        PlayPanelAction?.Invoke(questId);
        //Start quick game
        ProfileData randomBotProfileData = MultiplayerGameDataManager.instance.GetRandomBotToPlay();
        if (randomBotProfileData != null)
        {
            //Create game and navigate to it
            object[] otherValues = new object[] {
                questId,"quest_center", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(randomBotProfileData.RefId)
            };
            // The quest id and the quest_center source travel in otherValues, along with the bot's
            // friend type.
            MultiPlayerGame.CreateNewGame(
                                randomBotProfileData,
                                MultiPlayerGame.GameType.BOT,
                                MultiPlayerGame.BotGameType.BOT_INSTANT,
                                true,
                                MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL,
                                true,
                                false,
                                MultiPlayerGame.GameboardGridType.GbDefault,
                                false,
                                false, otherValues
                                );
        }
        return true;
    }

    public static bool OpenFacebook(string questId = "")
    {
        // Starts a login and returns true without firing PlayPanelAction, so this panel stays in
        // place.
        FacebookWrappper.Login(true);
        return true;
    }

    public static bool OpenPlaystore(string questId = "")
    {
        // Hands the quest id to the quest manager; no panel animation runs for this action.
        SytezoQuestsManager.Instance.XPromoQuestClicked(questId);
        return true;
    }

    public static bool OpenStoreScreen(string questId = "")
    {
        // The store and home actions both fire the panel animation before navigating, and both
        // always return true.
        PlayPanelAction?.Invoke(questId);
        //Go to store function
        UIController.instance.ShowStoreScreen(false, "quest_center");
        return true;

    }

    public static bool OpenHomeScreen(string questId = "")
    {
        PlayPanelAction?.Invoke(questId);
        //Go to main screen function
        UIController.instance.ShowHomeScreen();
        return true;
    }

    public static bool OpenFbMessenger(string questId = "")
    {
        // Returns false when no Facebook wrapper exists, which lets the next action in the chain
        // run.
        if (FacebookWrappper.Wrappper == null)
        {
            return false;
        }
        //Invite friends function
        string question = PlayerPrefs.GetString("questcenter_screen");
        FacebookWrappper.Wrappper.ShareOnFacebook(question, string.Empty, string.Empty, string.Empty);
        SytezoQuestsManager.Instance.IncrementActionForQuestType(QuestTypes.inviteFbMessenger.ToString());
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
        return true;
    }

    private void OnDestroy()
    {
        QuestEvents.OnQuestClaimed -= OnQuestClaimed;
        QuestEvents.OnNewQuestDataFetched -= OnNewQuestDataFetched;
        QuestEvents.OnQuestComplete -= OnQuestComplete;
        // A new delegate over the same target and method compares equal to the one added in Awake,
        // so this removes it.
        PlayPanelAction -= new Action<string>(PlayPanelAnimation);
        CancelInvoke();
    }
}
