/*
 * Shows one daily quest as a panel row and runs its claim flow. Init caches components and the
 * quest data, then InitUI fills the icon, text, progress bar and claim button from the quest's
 * numeric status. Init must run first, because every other member reads those cached fields.
 * ClaimButtonClicked checks the coin cap and calls ClaimReward. ClaimReward sends the claim, then
 * starts PlayClaimAnimation, which waits for a coin burst, tweens the completed mark and ends in
 * SetClaimedUI. Separate hint coroutines pulse the claim button or the whole panel with DOTween
 * sequences.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using common_infra.Unity.Sytezo.DataModels;
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Init calls GetComponent for both of these types, so the attribute makes sure each one exists on
/// the object.
/// </summary>
[RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
public class DailyQuestPanel : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    private Image questIcon;
    [SerializeField]
    private WELRERENText questDescriptionText;
    [SerializeField]
    private ProgressBar progressBar;
    [SerializeField]
    private TMP_Text progressText;
    [SerializeField]
    private Button claimButton;
    [SerializeField]
    private Transform claimCoin;
    [SerializeField]
    private TMP_Text claimButtonRewardText;
    [SerializeField]
    private GameObject claimButtonClaimText;
    [SerializeField]
    private GameObject taskCompletedObj;
    [SerializeField]
    private Image taskCompletedCheckMark;
    [SerializeField]
    private RectTransform claimButtonRect;
    [SerializeField]
    private RectTransform claimButtonHighlightRect;
    [SerializeField]
    private WELRERENImage panelHighlight;
    [SerializeField]
    private RectTransform handRect;
    #region fields
    private const float TASK_COMPLETED_FADE_TIME = 0.23f;
    private const float TASK_COMPLETED_ANIMATION_TIME = 0.5f;

    /// <summary>
    /// InitUI adds this to the world-space y of the reward text and the coin for status 2, moving
    /// both down 20 units under the claim label.
    /// </summary>
    private const float CLAIM_REWARD_TEXT_Y_OFFSET = -20;
    private const float CLAIM_BUTTON_FADE_TIME = 0.2f;

    private const float TASK_HIGHLIGHT_SCALE_DURATION = 0.5f;
    private const float TASK_HIGHLIGHT_FADE_DURATION = 0.5f;
    private const float TASK_HIGHLIGHT_SCALE = 1.1f;
    private const float TASK_HIGHLIGHT_SCALE_DOWN_START = 1f;

    private const float HAND_ANIMATION_SCALE_DURATION = 0.5f;
    private const float HAND_ANIMATION_SCALE = 1.2f;

    private const float CLAIM_ANIMATION_DURATION = 0.5f;
    private const float CLAIM_BUTTON_UP_SCALE = 1.1f;
    private const float CLAIM_BUTTON_DOWN_SCALE = 0.9f;

    private const string HAND_PREFAB_NAME = "Hand";

    /// <summary>
    /// Anchors at (1, 0.5) pin the spawned hand to the right-middle edge of the panel, and it is
    /// turned 80 degrees around z.
    /// </summary>
    private Vector2 HAND_RECT_TRANSFORM_ANCHORS = new Vector2(1, 0.5f);
    private Quaternion HAND_RECT_TRANSFORM_ROTATION = Quaternion.Euler(0, 0, 80);

    private CanvasGroup _mainCanvasGroup;
    private int _reward;
    private CoinsCounter _coinCounter;
    private CanvasGroup _taskCompletedObjCanvasGroup;
    private CanvasGroup _claimButtonCanvasGroup;
    /// <summary>
    /// %COINS% is replaced with the reward, so a reward of 50 ends the text with " 50" after the
    /// inline sprite.
    /// </summary>
    private readonly string CLAIM_BUTTON_TEXT = "<size=40><sprite index=2></size> %COINS%";

    private RectTransform _rectTransform;
    public RectTransform RectTransform => _rectTransform;

    private QuestViewData _dailyQuestViewData;

    #endregion

    /// <summary>
    /// Both events are static, so subscribers hear clicks and completions from every panel
    /// instance, not from one panel.
    /// </summary>
    public static System.Action OnClaimButtonClicked;

    private void RaiseOnClaimButtonClicked()
    {
        OnClaimButtonClicked?.Invoke();
    }
    public static System.Action OnClaimAnimationComplete;

    private void RaiseOnClaimAnimationComplete()
    {
        OnClaimAnimationComplete?.Invoke();
    }

    /// <summary>
    /// ClaimReward records the total before the claim request, so that a hidden coin counter shown
    /// during the animation starts from the old amount.
    /// </summary>
    private int coinsBeforeRewardClaim;
    public CanvasGroup CanvasGroup => _mainCanvasGroup;

    /// <summary>
    /// Status 2 or 3 counts as completed and only 3 as claimed; before Init the data is null and
    /// both properties are false.
    /// </summary>
    public bool IsTaskCompleted => _dailyQuestViewData != null && (_dailyQuestViewData.status == 2 || _dailyQuestViewData.status == 3 );
    public bool HasClaimedReward => _dailyQuestViewData != null && _dailyQuestViewData.status == 3;

    private string _trackC;
    private string _trackS;

    private GameObject handPrefab;
    /// <summary>
    /// The prefab is loaded on first access and cached per panel, so later hand animations reuse
    /// it.
    /// </summary>
    public GameObject HandPrefab
    {
        get
        {
            if (handPrefab == null)
            {
                handPrefab = (GameObject)WordOnAssetLoader.LoadAsset(handPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,HAND_PREFAB_NAME, "common");
            }
            return handPrefab;
        }
    }

    /// <summary>
    /// This is true from the first line of PlayClaimAnimation until just before its callbacks run,
    /// and ClaimReward uses it to reject overlapping claims.
    /// </summary>
    public bool IsPlayingClaimAnimation { get; private set; }
    public void Init(QuestViewData dailyQuestData, CoinsCounter coinsCounter, string trackC, string trackS)
    {
        _rectTransform = GetComponent<RectTransform>();
        _mainCanvasGroup = GetComponent<CanvasGroup>();
        _taskCompletedObjCanvasGroup = taskCompletedObj.GetComponent<CanvasGroup>();
        _claimButtonCanvasGroup = claimButton.GetComponent<CanvasGroup>();
        _coinCounter = coinsCounter;
        _dailyQuestViewData = dailyQuestData;
        _trackC = trackC;
        _trackS = trackS;

        InitUI();
    }

    private void InitUI()
    {
        questDescriptionText.text = _dailyQuestViewData.description;
        // Enum.Parse throws if questType is not a QuestTypes name, and the map lookup throws if
        // that type has no sprite entry.
        QuestTypes questType = (QuestTypes)Enum.Parse(typeof(QuestTypes), _dailyQuestViewData.questType);
        string spriteName = QuestConstants.QUEST_TYPE_TO_SPRITE_MAP[questType];
        questIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(spriteName);
        int progress = _dailyQuestViewData.curProgress;

        //if completed claimed or completed not claimed show max progress
        if (_dailyQuestViewData.status == 3 || _dailyQuestViewData.status == 2)
        {
            progress = _dailyQuestViewData.reqProgress;
        }

        progressText.text = progress.ToString() + "/" + _dailyQuestViewData.reqProgress.ToString();
        // The bar takes a percentage, so 3 of 5 gives 60; a reqProgress of 0 yields a non-finite
        // value.
        progressBar.SetFillAmount((100f * progress) / _dailyQuestViewData.reqProgress);

        _reward = _dailyQuestViewData.coinReward;
        claimButtonRewardText.text = CLAIM_BUTTON_TEXT.Replace("%COINS%", _reward.ToString());

        // The panel starts fully transparent; its CanvasGroup is exposed publicly through the
        // CanvasGroup property.
        _mainCanvasGroup.alpha = 0;

        // Status 3 snaps straight to the claimed look. Status 2 adds the claim label and enables
        // the button. Any other status leaves the button disabled.
        if (_dailyQuestViewData.status == 3)
        {
            SetClaimedUI();
        }
        else if (_dailyQuestViewData.status == 2)
        {
            claimButtonClaimText.SetActive(true);
            Vector3 pos = claimButtonRewardText.transform.position;
            pos.y += CLAIM_REWARD_TEXT_Y_OFFSET;
            claimButtonRewardText.transform.position = pos;

            pos = claimCoin.transform.position;
            pos.y += CLAIM_REWARD_TEXT_Y_OFFSET;
            claimCoin.transform.position = pos;
            claimButton.interactable = true;
        }
        else
        {
            claimButton.interactable = false;
        }
        IsPlayingClaimAnimation = false;
    }

    
    public void ClaimButtonClicked()
    {
        // A claimed quest ignores taps silently, without sound or toaster.
        if (_dailyQuestViewData.status == 3)
        {
            return;
        }

        // The cap check covers only taps; with a cap of 1000, a total of 980 plus a reward of 30
        // gives 1010, which shows the warning. Calling ClaimReward directly skips this check and
        // the tap sound.
        if (Economy.Instance.TotalCoins + _dailyQuestViewData.coinReward > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
            return;
        }

        SoundController.instance.PlayTapSound();
        ClaimReward();
    }

    /// <summary>
    /// onComplete runs after the claimed UI is set, and before the static completion event is
    /// raised.
    /// </summary>
    public void ClaimReward(Action onComplete = null)
    {
        if (_dailyQuestViewData.status == 3 || IsPlayingClaimAnimation)
        {
            return;
        }

        RaiseOnClaimButtonClicked();
        Track.TrackCounter("dialog", "", _trackC, "daily_quest", "claim", _trackS, _dailyQuestViewData.questId, "", "");

        // The pre-claim total is read before ClaimQuests is called.
        coinsBeforeRewardClaim = Economy.instance.TotalCoins;
        _coinCounter.SetRefreshEconomyUpdatesPauseStatus(true);
        SytezoQuestsManager.Instance.ClaimQuests(new List<string> { _dailyQuestViewData.questId });
        // status is not changed here; IsPlayingClaimAnimation, set as the coroutine starts, blocks
        // a second call while this claim is animating.
        StartCoroutine(PlayClaimAnimation(onComplete));
    }

    private IEnumerator PlayClaimAnimation(Action onComplete = null)
    {
        IsPlayingClaimAnimation = true;
        DailyQuestPopup.isAnimationInProgress = true;

        // If the counter is hidden, it is activated, faded in over 0.5 seconds and initialised
        // with the pre-claim coins.
        if (!_coinCounter.gameObject.activeSelf)
        {
            _coinCounter.gameObject.SetActive(true);
            _coinCounter.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _coinCounter.Init(coinsBeforeRewardClaim, false);
        }

        taskCompletedObj.SetActive(true);
        // The check mark is emptied here so the sequence below can fill it from 0.
        taskCompletedCheckMark.fillAmount = 0;

        // The coroutine polls this flag every frame; the burst callback sets it and also requests
        // a fresh quest list.
        bool done = false;
        CoinsCounter.RaiseCoinBurstAnimation
            (_reward,
            claimCoin.transform.position,
            _coinCounter,
            () =>
            {
                done = true;
                SytezoQuestsManager.Instance.GetQuestList();
            });

        while (!done)
        {
            yield return null;
        }

        // Timeline: from 0 to 0.2 the button fades out. At 0.2 the completed object fades in over
        // 0.23 seconds and scales to one over 0.5 seconds. At 0.43 the check fills over 0.5
        // seconds, so the whole sequence ends at 0.93.
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, _claimButtonCanvasGroup.DOFade(0, CLAIM_BUTTON_FADE_TIME));
        sequence.Insert(CLAIM_BUTTON_FADE_TIME, _taskCompletedObjCanvasGroup.DOFade(1, TASK_COMPLETED_FADE_TIME));
        sequence.Insert(CLAIM_BUTTON_FADE_TIME, taskCompletedObj.transform.DOScale(Vector3.one, TASK_COMPLETED_ANIMATION_TIME).SetEase(Ease.OutBack));
        sequence.Insert(CLAIM_BUTTON_FADE_TIME + 0.23f, taskCompletedCheckMark.DOFillAmount(1, TASK_COMPLETED_ANIMATION_TIME).SetEase(Ease.InOutCubic));
        yield return sequence.WaitForCompletion();

        // The claimed state is applied and the flag cleared before either callback runs.
        SetClaimedUI();
        IsPlayingClaimAnimation = false;
        onComplete?.Invoke();
        RaiseOnClaimAnimationComplete();
    }

    /// <summary>
    /// Used both by InitUI for quests already claimed and at the end of the claim animation, so
    /// both paths end in the same final look.
    /// </summary>
    private void SetClaimedUI()
    {
        taskCompletedObj.SetActive(true);
        _taskCompletedObjCanvasGroup.alpha = 1;
        taskCompletedCheckMark.fillAmount = 1;

        _claimButtonCanvasGroup.gameObject.SetActive(false);
    }

  
    public void PlayHandAndClaimButtonAnimation()
    {
        StartCoroutine(ClaimButtonAnimation());
    }

    /// <summary>
    /// The shown count persists in PlayerPrefs across sessions; the first showing stores 1 and each
    /// later showing adds one.
    /// </summary>
    private void UpdateHandAnimationShownCount()
    {
        if(PlayerPrefs.HasKey("HAND_ANIMATION_SHOWN"))
        {
            int handAnimationShownCount = PlayerPrefs.GetInt("HAND_ANIMATION_SHOWN");
            handAnimationShownCount++;
            PlayerPrefs.SetInt("HAND_ANIMATION_SHOWN", handAnimationShownCount);
        }
        else
        {
            PlayerPrefs.SetInt("HAND_ANIMATION_SHOWN", 1);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns true until the stored count reaches 3, so the hand appears on at most three calls
    /// overall.
    /// </summary>
    private bool CanShowHandAnimation()
    {
        if (PlayerPrefs.HasKey("HAND_ANIMATION_SHOWN"))
        {
            int shownCount = PlayerPrefs.GetInt("HAND_ANIMATION_SHOWN");
            if(shownCount >= 3)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The hand, if shown, scales to 1.2 over 0.5 seconds and repeats four times, about 2 seconds,
    /// then is destroyed. At 2 seconds the button and its highlight each loop four times over about
    /// 2 more seconds.
    /// </summary>
    private IEnumerator ClaimButtonAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        if (CanShowHandAnimation() )
        {
            UpdateHandAnimationShownCount();

            GameObject hand = Instantiate(HandPrefab, transform);
            hand.SetActive(true);
            // The hand gets its own sorting override with order 1, so it draws over the panel's
            // other graphics.
            Canvas canvas = hand.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            var handGameObjectRectTransform = hand.GetComponent<RectTransform>();
            handGameObjectRectTransform.anchorMax = HAND_RECT_TRANSFORM_ANCHORS;
            handGameObjectRectTransform.anchorMin = HAND_RECT_TRANSFORM_ANCHORS;
            handGameObjectRectTransform.rotation = HAND_RECT_TRANSFORM_ROTATION;
            // handRect serves only as a position marker; the hand copies its anchored position.
            handGameObjectRectTransform.anchoredPosition = handRect.anchoredPosition;

            sequence.Insert(0, hand.transform.DOScale(HAND_ANIMATION_SCALE, HAND_ANIMATION_SCALE_DURATION).SetLoops(4).OnComplete(() =>
            {
                Destroy(hand);
            }));
        }
        sequence.Insert(2, claimButtonRect.DOScale(CLAIM_BUTTON_DOWN_SCALE, CLAIM_ANIMATION_DURATION).SetLoops(4).SetEase(Ease.InQuad));
        sequence.Insert(2, claimButtonHighlightRect.DOScale(CLAIM_BUTTON_UP_SCALE, CLAIM_ANIMATION_DURATION).SetLoops(4).SetEase(Ease.OutQuad).OnStart(() =>
        {
            claimButtonHighlightRect.gameObject.SetActive(true);
        }).OnKill(() =>
        {
            // The kill callback returns the button to scale 1 and the highlight to its resting 0.9
            // scale, then hides the highlight.
            claimButtonRect.transform.localScale = Vector3.one;
            claimButtonHighlightRect.transform.localScale = new Vector3(CLAIM_BUTTON_DOWN_SCALE, CLAIM_BUTTON_DOWN_SCALE, 1);
            claimButtonHighlightRect.gameObject.SetActive(false);
        }));

        yield return sequence.WaitForCompletion();
    }

    public void PlayPanelHighlightAnimation(Action onclick)
    {
        StartCoroutine(PanelHighlightAnimation(onclick));
    }

    /// <summary>
    /// The panel grows to 1.1 by 0.5 seconds. The highlight is shown at 0.5 and fades out by 1. The
    /// panel shrinks back to 1 by 1.5 seconds, and only then is the action invoked.
    /// </summary>
    IEnumerator PanelHighlightAnimation(Action action)
    {
        Sequence sequence = DOTween.Sequence();

        sequence.Insert(0, transform.DOScale(TASK_HIGHLIGHT_SCALE, TASK_HIGHLIGHT_SCALE_DURATION));
        sequence.Insert(0.5f, panelHighlight.DOFade(0, TASK_HIGHLIGHT_FADE_DURATION)
            .OnStart(() => {
                panelHighlight.gameObject.SetActive(true);
            }).OnKill(() =>
            {
                panelHighlight.gameObject.SetActive(false);
            }) );
        sequence.Insert(1, transform.DOScale(TASK_HIGHLIGHT_SCALE_DOWN_START, TASK_HIGHLIGHT_SCALE_DURATION));

        yield return sequence.WaitForCompletion();

        action?.Invoke();
    }

}
