/*
 * Drives one daily quest row in the quest center: it sets up from quest view data, handles the
 * claim tap, and plays the tick, tap-hint hand and highlight animations. A claim must pass the
 * status, in-progress and coin-cap checks in ClaimButtonClicked; ClaimReward then raises the
 * static OnClaimButtonClicked event, logs the tap and asks SytezoQuestsManager to claim the quest.
 * When the coin animation finishes, OnCoinAnimComplete plays the tick fill first, and only then
 * runs the base handling and raises OnClaimAnimationComplete. The hand hint counts its showings in
 * PlayerPrefs, so it stops after three.
 */
using System;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZallaVan;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using common_infra.Unity.Sytezo;
using common_infra.Unity.Sytezo.DataModels;

public class DailyQuestPanelV2 : QuestCenterPanelV2
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENImage panelHighlight;
    /// <summary>
    /// Only its anchoredPosition is read, as the spot where the spawned hand is placed.
    /// </summary>
    [SerializeField] RectTransform handRect;
    [SerializeField] RectTransform _rectTransform;
    [SerializeField] CanvasGroup _mainCanvasGroup;
    [SerializeField] LayoutElement _panelLayoutElement;
    [SerializeField] RectTransform _progressBarRectransform;
    [SerializeField] AssetBundleReference<GameObject> handPrefabReference;

    int _reward;
    /// <summary>
    /// Stored by Init and passed as tracking fields when the reward is claimed.
    /// </summary>
    string _trackC;
    string _trackS;

    const float TASK_HIGHLIGHT_SCALE_DURATION = 0.5f;
    const float TASK_HIGHLIGHT_FADE_DURATION = 0.5f;
    const float TASK_HIGHLIGHT_SCALE = 1.05f;
    const float TASK_HIGHLIGHT_SCALE_DOWN_START = 1.0f;

    const float HAND_ANIMATION_SCALE_UP_DURATION = 0.3f;
    const float HAND_ANIMATION_SCALE_DOWN_DURATION = 0.25f;
    const float HAND_ANIMATION_SCALED_UP = 1.2f;
    const float HAND_ANIMATION_SCALED_DOWN = 1.0f;

    const float TICK_ANIMATION_FILL_DURATION = 0.5f;

    /// <summary>
    /// Anchor (1, 0.5) pins the hand to the middle of the panel's right edge. HandAnimation then
    /// tilts it a further 15 degrees after applying this rotation.
    /// </summary>
    Vector2 HAND_RECT_TRANSFORM_ANCHORS = new Vector2(1f, 0.5f);
    Quaternion HAND_RECT_TRANSFORM_ROTATION = Quaternion.Euler(0, 0, 80);

    const int PANEL_WIDTH = 960;
    const float PROGRESS_BAR_SCALE = 0.3843029f;

    public RectTransform RectTransform => _rectTransform;
    public CanvasGroup CanvasGroup => _mainCanvasGroup;
    /// <summary>
    /// Status 2 or 3 counts as completed, while only 3 counts as claimed, so a completed but
    /// unclaimed quest has status 2.
    /// </summary>
    public bool IsTaskCompleted => QuestData != null && (QuestData.status == 2 || QuestData.status == 3) ;
    public bool HasClaimedReward => QuestData != null && QuestData.status == 3;

    /// <summary>
    /// These are static, so a subscriber hears claims and finished animations from every panel
    /// instance, and no sender is passed.
    /// </summary>
    public static Action OnClaimButtonClicked;
    public static Action OnClaimAnimationComplete;

    void RaiseOnClaimButtonClicked()
    {
        OnClaimButtonClicked?.Invoke();
    }

    void RaiseOnClaimAnimationComplete()
    {
        OnClaimAnimationComplete?.Invoke();
    }

    /// <summary>
    /// Base Init runs first so QuestData is set; the tracking strings used by ClaimReward are
    /// stored last.
    /// </summary>
    public void Init(QuestViewData dailyQuestData, string trackC, string trackS)
    {
        Init(dailyQuestData);

        SetupUiChangesForPopupStandardization();

        _trackC = trackC;
        _trackS = trackS;
    }

    void SetupUiChangesForPopupStandardization()
    {
        // With the experiment value at zero the editor layout is kept; otherwise the panel width
        // and progress bar scale are overridden.
        if (Experiments.PopupUi == 0)
        {
            return;
        }

        _panelLayoutElement.preferredWidth = PANEL_WIDTH;
        _progressBarRectransform.localScale = new Vector3(PROGRESS_BAR_SCALE, PROGRESS_BAR_SCALE, 1f);
    }

    public override void ClaimButtonClicked()
    {
        // Taps on a claimed quest, or taps while a claim is running, do nothing. The cap check
        // adds the reward to the current total: with a cap of 1000, 990 coins and a reward of 20
        // give 1010, so a warning toast shows and nothing is claimed.
        if (QuestData.status == 3 || ClaimInProgress)
        {
            return;
        }
        else if (Economy.Instance.TotalCoins + QuestData.coinReward > IAPScriptableObject.DEFAULT_COIN_MAX_VALUE)
        {
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING, 2);
            return;
        }
        SoundController.instance.PlayTapSound();
        ClaimReward();

    }


    /// <summary>
    /// Public entry that skips the in-progress and coin-cap checks made by ClaimButtonClicked and
    /// guards only against status 3. The quest is sent as a one-element list.
    /// </summary>
    public void ClaimReward()
    {
        if (QuestData.status == 3)
        {
            return;
        }

        RaiseOnClaimButtonClicked();
        Track.TrackCounter("dialog", "", _trackC, "daily_quest", "claim", _trackS, QuestData.questId);
        SytezoQuestsManager.Instance.ClaimQuests(new List<string>() { QuestData.questId });
    }
    public override void OnCoinAnimComplete()
    {
        // The tick fill plays before base.OnCoinAnimComplete and the completion event, so
        // listeners are told only after the tick is full.
        ShowTickAnimation(() =>
        {
            base.OnCoinAnimComplete();
            RaiseOnClaimAnimationComplete();
        });
    }

    private void ShowTickAnimation(Action onCompleteCallBack)
    {
        StartCoroutine(PlayTickAnimation(onCompleteCallBack));
    }

    private IEnumerator PlayTickAnimation(Action onCompleteCallBack)
    {
        // Reward button styling and contents are hidden first so the tick replaces them in the
        // same spot.
        _questCenterPanelStruct.RewardButtonWelrerenGradient.enabled = false;
        _questCenterPanelStruct.RewardSectionPsTrueShadow.enabled = false;

        _questCenterPanelStruct.ClaimText.SetActive(false);
        _questCenterPanelStruct.RewardValueText.gameObject.SetActive(false);
        _questCenterPanelStruct.CoinStackImage.gameObject.SetActive(false);

        var sequence = DOTween.Sequence();
        _questCenterPanelStruct.DailyQuestTickObj.gameObject.SetActive(true);
        // Fill is reset to zero so the tick always animates from empty over half a second, even if
        // it was shown before.
        _questCenterPanelStruct.DailyQuestTickObj.fillAmount = 0f;
        sequence.Insert(0, _questCenterPanelStruct.DailyQuestTickObj.DOFillAmount(1f, TICK_ANIMATION_FILL_DURATION).SetEase(Ease.InOutSine));
        yield return sequence.WaitForCompletion();
        onCompleteCallBack?.Invoke();
    }

    protected override void CheckAndAssignClickMethod()
    {
        // doing nothing in child class
    }

    public void PlayHandAnimation()
    {
        StartCoroutine(HandAnimation());
    }

    void UpdateHandAnimationShownCount()
    {
        // A missing key counts as zero, so the first showing stores 1.
        if(PlayerPrefs.HasKey("HAND_ANIMATION_SHOWN"))
        {
            int count = PlayerPrefs.GetInt("HAND_ANIMATION_SHOWN");
            count++;
            PlayerPrefs.SetInt("HAND_ANIMATION_SHOWN", count);
        }
        else
        {
            PlayerPrefs.SetInt("HAND_ANIMATION_SHOWN", 1);
        }

        PlayerPrefs.Save();
    }

    bool CanShowHandAnimation()
    {
        if(PlayerPrefs.HasKey("HAND_ANIMATION_SHOWN"))
        {
            int count = PlayerPrefs.GetInt("HAND_ANIMATION_SHOWN");

            // Stored counts 0, 1 and 2 pass, so the hand shows three times and is refused from the
            // fourth call on.
            if (count >= 3)
            {
                return false;
            }
        }

        return true;
    }

    private IEnumerator HandAnimation()
    {
        // When CanShowHandAnimation refuses, the sequence stays empty and the coroutine only waits
        // on it.
        var sequence = DOTween.Sequence();
        if (CanShowHandAnimation())
        {
            // only the first 3 times we should show the hand
            
            UpdateHandAnimationShownCount();

            GameObject hand = Instantiate(handPrefabReference.GetAsset(), transform);
            hand.SetActive(true);

            // A nested Canvas with overrideSorting draws the hand at sorting order 1 instead of by
            // hierarchy order.
            Canvas canvas = hand.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;

            RectTransform handGameObjectRectTransform = hand.GetComponent<RectTransform>();
            handGameObjectRectTransform.anchorMax = HAND_RECT_TRANSFORM_ANCHORS;
            handGameObjectRectTransform.anchorMin = HAND_RECT_TRANSFORM_ANCHORS;
            handGameObjectRectTransform.rotation = HAND_RECT_TRANSFORM_ROTATION;
            handGameObjectRectTransform.anchoredPosition = handRect.anchoredPosition;

            // Local z is lowered by 15 after the world rotation is set, so the final tilt also
            // depends on the parent's rotation.
            Vector3 eulerAngles = handGameObjectRectTransform.localEulerAngles;
            eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z - 15);
            handGameObjectRectTransform.localEulerAngles = eulerAngles;

            // In one loop the hand scales up from 0 to 0.3 s, and the interval extends the loop to
            // 0.4 s. It scales down from 0.4 to 0.65 s, and the last interval ends the loop at
            // 0.75 s. Four loops take about 3 s, after which the hand is destroyed.
            sequence.Insert(0, hand.transform.DOScale(HAND_ANIMATION_SCALED_UP, HAND_ANIMATION_SCALE_UP_DURATION));
            sequence.AppendInterval(0.1f);
            sequence.Insert(0.4f, hand.transform.DOScale(HAND_ANIMATION_SCALED_DOWN, HAND_ANIMATION_SCALE_DOWN_DURATION));
            sequence.AppendInterval(0.1f);
            sequence.SetLoops(4);
            sequence.OnComplete(() => Destroy(hand));
        }
        yield return sequence.WaitForCompletion();
    }

    public void PlayPanelHighlightAnimation(Action onclick)
    {
        StartCoroutine(PanelHighlightAnimation(onclick));
    }

    private IEnumerator PanelHighlightAnimation(Action action)
    {
        var sequence = DOTween.Sequence();

        // Timeline: grow to 1.05 from 0 to 0.5 s, fade the highlight out from 0.5 to 1.0 s, and
        // shrink back to 1 from 1.0 to 1.5 s. The callback runs after that.
        sequence.Insert(0, transform.DOScale(TASK_HIGHLIGHT_SCALE, TASK_HIGHLIGHT_SCALE_DURATION));
       
        sequence.Insert(TASK_HIGHLIGHT_SCALE_DURATION, panelHighlight.DOFade(0f, TASK_HIGHLIGHT_FADE_DURATION).OnStart(() =>
        {
            // The highlight is switched on only when the fade starts and switched off when the
            // fade tween is killed.
            panelHighlight.gameObject.SetActive(true);
        }).OnKill(() =>
        {
            panelHighlight.gameObject.SetActive(false);
        }));

        sequence.Insert(TASK_HIGHLIGHT_SCALE_DOWN_START, transform.DOScale(1f, TASK_HIGHLIGHT_SCALE_DURATION));
        yield return sequence.WaitForCompletion();
        action?.Invoke();
    }
}
