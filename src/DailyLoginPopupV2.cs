/*
 * Shows a daily-login popup with seven daily cards for one event and a progress card for a monthly
 * event, grants both rewards on claim, and plays a timed DOTween claim animation before closing.
 * Awake looks up both events and subscribes to card-click, gift-box coin and day-change
 * notifications. PostShow reads streak progress, lays out the cards and picks the card that
 * carries rays (_activeRayCardIndex), which SetupAnimationFields turns into the current and next
 * card references the card animations use. A claim goes through ClaimButtonClicked into
 * PlayClaimAnimation, which nests per-card sequences on one timeline and calls CheckHide at a
 * computed end time. During that animation, temporary Canvas components with overrideSorting lift
 * cards, rays, emitter and counter above the dim overlay, and _animationInProgress blocks the back
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using ZallaVan;
using Coffee.UIExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using WellaLor;

public class DailyLoginPopupV2 : BaseDealsAndSalesPopup
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage _bottomBgImage;
    [SerializeField] private WELRERENImage[] _cloudsImgArr;
    /// <summary>
    /// One card per day of the seven-day cycle, indexed by day number minus one;
    /// SetupHardStreakCards indexes it from 0 to 6.
    /// </summary>
    [SerializeField] private DLRHardStreakCard[] _dlrHardStreakCardsArr;
    [SerializeField] private WELRERENText _claimButtonText;
    [SerializeField] private RectTransform _popupRt;
    [SerializeField] private DLRSoftStreakCard _dlrSoftStreakCard;
    
    /// <summary>
    /// Shown when nothing is left to claim, and faded in at the start of the claim animation.
    /// </summary>
    [SerializeField] private RectTransform _comeBackTextObj;
    [SerializeField] private WELRERENImage _raysImage;
    [SerializeField] private CoinsCounter _coinsCounter;
    /// <summary>
    /// Coin emitter moved onto the claimed card (or the day-7 art) and enabled mid-animation;
    /// hidden again at 2.5 s on the non-day-7 path.
    /// </summary>
    [SerializeField] private GameObject _coinEmissionObject;
    /// <summary>
    /// Enabled during the claim animation and placed on the coin counter's coin position by
    /// SetupCoinsAttractorPosition.
    /// </summary>
    [SerializeField] private UIParticleAttractor _uiParticleAttractor;

    /// <summary>
    /// Day-7 reward art and text are used only on the day-7 path of PlayClaimAnimation.
    /// </summary>
    [SerializeField] private WELRERENImage _hardStreak7DayAnimImage;
    [SerializeField] private WELRERENText _hardStreak7DayRewardText;

    [SerializeField] private GameObject _closeButton;
    
    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField] private CanvasGroup _claimButtonCanvasGroup;
    [SerializeField] private CanvasGroup _comeBackTextCanvasGroup;
    /// <summary>
    /// Dims the popup during the claim; the lifted elements use sorting orders 2 to 4 to draw above
    /// it.
    /// </summary>
    [SerializeField] private CanvasGroup _animationOverlayCanvasGroup;
    [SerializeField] private CanvasGroup _raysCanvasGroup;
    [SerializeField] private ParticleSystem _coinEmissionParticleSystem;

    [SerializeField] private CanvasGroup _hardStreak7DayRewardTextCanvasGroup;
    [SerializeField] private CanvasGroup _hardStreak7DayAnimImageCanvasGroup;

    [Space]
    [Header("ASSET REFERENCES")]
    [SerializeField] private AssetBundleReference<Sprite> _dlrBottomBg;
    [SerializeField] private AssetBundleReference<Sprite> _cloud;
    [SerializeField] private AssetBundleReference<Sprite> _rays;
    [SerializeField] private AssetBundleReference<Sprite> _dlr7DayAnimArt;

    private DailyBonusEvent _dailyBonusEvent;
    private MonthlyMileStoneEvent _monthlyMileStoneEvent;
    /// <summary>
    /// Clone of the current card's green tick, created each time
    /// PlayAnimationOnCurrHardStreakCardPostCoinEmission builds its sequence, then flown to the
    /// soft-streak card.
    /// </summary>
    private RectTransform newGreenTickObj = null;
    private CanvasGroup newGreenTickObjCanvasGroup = null;
    private Vector3 newGreenTickObjCurrScale = Constants.VECTOR3_ONE;
    /// <summary>
    /// Count of daily cards; index 6 is day 7, so "_hardStreak &lt; MAX_HARD_STREAK_CARDS - 1"
    /// means the card in play is not the day-7 card.
    /// </summary>
    private const int MAX_HARD_STREAK_CARDS = 7;
    /// <summary>
    /// Number of daily days already claimed in the current cycle, as used by the card layout.
    /// </summary>
    private int _hardStreak;
    private int _softStreak;
    /// <summary>
    /// Coin amounts of today's grants; both are subtracted from the balance so the counter can step
    /// up in stages during the animation.
    /// </summary>
    private int _dailyLoginRewardForToday = 0;
    private int _monthlyLoginRewardForToday = 0;
    private DLRSoftStreakProgressLevels _dlrSoftStreakProgressLevel;
    /// <summary>
    /// Index of the card that gets the rays, set by SetupHardStreakCards; SetupAnimationFields
    /// derives the current and next animated cards from it.
    /// </summary>
    private int _activeRayCardIndex;
    private Vector3 _coinsCounterScale = Vector3.zero;
    /// <summary>
    /// Counts gift-box coin callbacks; reset to zero when the soft-streak animation starts.
    /// </summary>
    private int _coinsCounterAnimCount = 0;
    /// <summary>
    /// Anchored position applied by CheckAndAdjustPopupPosition.
    /// </summary>
    private static readonly Vector2 ADJUSTED_POS = new Vector2(0, -75);
    private const string CLAIM_TEXT = "Claim";
    private const string CONTINUE_TEXT = "Continue";

    private DLRHardStreakCard _currHardStreakCardForAnim;
    private Vector3 _currHardStreakCardScaleForAnim = Vector3.zero;
    private DLRHardStreakCard _nextHardStreakCardForAnim;
    /// <summary>
    /// Upper limit for the coin emitter's rate over time.
    /// </summary>
    public const int MAX_COINS_PARTICLE_ALLOWED = 25;

    /// <summary>
    /// Canvases added to raise elements above the overlay; each is destroyed or left in place by
    /// the sequence that added it.
    /// </summary>
    private Canvas _raysCanvas;
    private Canvas _currentHardStreakCardCanvasForAnim;
    private Canvas _nextHardStreakCardCanvasForAnim;
    private Canvas _coinEmissionObjCanvasForAnim;
    private Canvas _coinsCounterCanvasForAnim;

    /// <summary>
    /// Set on a day change; lets the back button close the popup even while a reward is still
    /// claimable.
    /// </summary>
    private bool _hasDayChanged = false;

    /// <summary>
    /// True from the first claim-sequence callback until the hide callback; blocks the hardware
    /// back button.
    /// </summary>
    private bool _animationInProgress;
    
    private void Awake()
    {
        // Both lookups are cast directly, so the active events must be of these types; today's
        // monthly reward is read here and read again after granting.
        _dailyBonusEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
        _monthlyMileStoneEvent = (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
        _monthlyLoginRewardForToday = _monthlyMileStoneEvent.GetRewardValueForToday();
        // The subscribed events are static, so OnDestroy must remove these handlers or they keep
        // pointing at a destroyed popup.
        DLRHardStreakCard.OnHardStreakCardClicked += OnHardStreakCardClicked;
        DLRGiftBoxAnimPopup.PlayCoinAttractorAnimation += PlayCoinsAttractorAnimation;
        PSEngineEvents.RegisterForDayChange(OnDayChanged);
    }

    private void OnDayChanged(int daychangecount)
    {
        _hasDayChanged = true;
    }

    public override void PostShow()
    {
        base.PostShow();
        // Must run before the card setup, because the card states, rays and soft-streak level all
        // read _hardStreak and _softStreak.
        SetupData();
        
        SetupCoinsCounter();

        CheckAndAdjustPopupPosition();
        
        SetupBg();
        SetupHardStreakCards();
        // Needs _activeRayCardIndex from SetupHardStreakCards and must precede CheckAndSetupRays,
        // which reads _nextHardStreakCardForAnim.
        SetupAnimationFields();
        CheckAndToggleInGameNotifs();
        SetupSoftStreakCard();
        CheckAndShowClaimButtonAndCloseButton();
        SetupClaimButtonText();
        SetupSoftStreakCard();
        CheckAndSetupRays();
        CheckAndSetupSheenAnimation();

        // Runs a frame later so the counter's coin position is read after layout.
        StartCoroutine(SetupCoinsAttractorPosition());
        // View event: action stays "view" and the streak numbers are raised by one if anything is
        // claimable.
        SendTracking(false, true);
        SoundController.instance.PlayDictionaryTapSound();
    }

    private void SetupCoinsCounter()
    {
        _coinsCounter.Init(-1);
    }

    private void CheckAndAdjustPopupPosition()
    {
        // At an aspect ratio of 0.56 or more the popup moves to (0, -75); below that it keeps its
        // placed position.
        if (PSUtil.GetAspectRatio() >= 0.56f)
        {
            _popupRt.anchoredPosition = ADJUSTED_POS;
        }
    }

    private void SetupBg()
    {
        _bottomBgImage.sprite = _dlrBottomBg.GetAsset();
        // Every cloud image gets the same sprite.
        for (int i = 0; i < _cloudsImgArr.Length; i++)
        {
            _cloudsImgArr[i].sprite = _cloud.GetAsset();
        }
    }

    private void CheckAndToggleInGameNotifs(bool showNotifs = false)
    {
        // Notifications are hidden only while the popup shows a claimable reward; DoBeforeHide
        // passes true so they are always turned back on when the popup hides.
        if (!showNotifs && IsAnyRewardClaimable())
        {
            GameEvents.RaiseOnToggleInGameNotifs(false);
        }
        else
        {
            GameEvents.RaiseOnToggleInGameNotifs(true);
        }
    }

    private bool IsAnyRewardClaimable()
    {
        // True if either the daily or the monthly event can still grant today.
        return (_dailyBonusEvent.CanGrantRewardForToday() || _monthlyMileStoneEvent.CanGrantRewardForToday());
    }

    private void SetupData()
    {
        // Only the daily event is null-checked; the monthly event is dereferenced in the same
        // block.
        if (_dailyBonusEvent != null)
        {
            _hardStreak = _dailyBonusEvent.GetCurrentProgress();
            _softStreak = _monthlyMileStoneEvent.GetCurrentProgress();
            _dlrSoftStreakProgressLevel = GetDLRSoftStreakLevelBasedOnCurrentProgress();
        }
    }

    /// <summary>
    /// Maps monthly progress to a level: 0–2 Level1, 3–7 Level2, 8–14 Level3, 15–21 Level4, and
    /// anything else, including 22 and up or negatives, Level5; for example, progress 10 gives
    /// Level3.
    /// </summary>
    private DLRSoftStreakProgressLevels GetDLRSoftStreakLevelBasedOnCurrentProgress()
    {
        int currProgress = _monthlyMileStoneEvent.GetCurrentProgress();
        if (currProgress >= 0 && currProgress < 3)
        {
            return DLRSoftStreakProgressLevels.Level1;
        }
        else if (currProgress >= 3 && currProgress < 8)
        {
            return DLRSoftStreakProgressLevels.Level2;
        }
        else if (currProgress >= 8 && currProgress < 15)
        {
            return DLRSoftStreakProgressLevels.Level3;
        }
        else if (currProgress >= 15 && currProgress < 22)
        {
            return DLRSoftStreakProgressLevels.Level4;
        }
        else
        {
            return DLRSoftStreakProgressLevels.Level5;
        }
    }

    private void SetupHardStreakCards()
    {
        // Reads rewards[0..6] and each one's "Coins" entry, so the list needs at least seven
        // rewards that each carry coins.
        List<ClassicEventReward> rewards = _dailyBonusEvent.GetAllMileStoneRewards();
        for (int i = 0; i < MAX_HARD_STREAK_CARDS; i++)
        {
            DLRHardStreakCardData dlrHardStreakCard = new DLRHardStreakCardData();
            dlrHardStreakCard.DayNo = i + 1;
            ClassicEventReward currReward = rewards[i];
            dlrHardStreakCard.CoinsValue = currReward.consumables["Coins"];
            // Unclaimed today, with _hardStreak 2: days 1–2 are claimed, day 3 is active and
            // supplies _dailyLoginRewardForToday, and day 4 is the next-day card. Claimed today,
            // with _hardStreak 3: days 1–3 are claimed, day 3 is also active, and day 4 is the
            // next-day card with rays. In the claimed branch _dailyLoginRewardForToday stays 0.
            if (!_dailyBonusEvent.IsRewardClaimedForToday())
            {
                if (i < _hardStreak)
                {
                    dlrHardStreakCard.Claimed = true;
                }
                else if (i == _hardStreak)
                {
                    dlrHardStreakCard.Active = true;
                    _dailyLoginRewardForToday = dlrHardStreakCard.CoinsValue;
                    _activeRayCardIndex = i;
                }
                else if (i == _hardStreak + 1)
                {
                    dlrHardStreakCard.IsNextDayCard = true;
                }
            }
            else
            {
                if (i < _hardStreak - 1)
                {
                    dlrHardStreakCard.Claimed = true;
                }
                else if (i == _hardStreak - 1)
                {
                    dlrHardStreakCard.Claimed = true;
                    dlrHardStreakCard.Active = true;
                    _activeRayCardIndex = i;
                }
                else if (i == _hardStreak)
                {
                    dlrHardStreakCard.IsNextDayCard = true;
                    dlrHardStreakCard.NextDayRaysActive = true;
                }
            }
            _dlrHardStreakCardsArr[i].Init(dlrHardStreakCard);
        }
    }

    private void CheckAndShowClaimButtonAndCloseButton()
    {
        // Both tests are false only when neither event can grant; the popup then shows the
        // come-back text and a close button in place of the claim button.
        if (!AreBothRewardsClaimable() && !IsAnyRewardClaimable())
        {
            _claimButtonCanvasGroup.gameObject.SetActive(false);
            _comeBackTextObj.gameObject.SetActive(true);
            _comeBackTextCanvasGroup.alpha = 1;
            _closeButton.SetActive(true);
        }
        else
        {
            _closeButton.SetActive(false);
            SetupClaimButtonText();
        }
    }

    private void SetupClaimButtonText()
    {
        // "Claim" while either event can grant, otherwise "Continue".
        if (AreBothRewardsClaimable() || IsAnyRewardClaimable())
        {
            _claimButtonText.text = CLAIM_TEXT;
        }
        else
        {
            _claimButtonText.text = CONTINUE_TEXT;
        }
    }

    private bool AreBothRewardsClaimable()
    {
        return (_dailyBonusEvent.CanGrantRewardForToday() && _monthlyMileStoneEvent.CanGrantRewardForToday());
    }

    private void SetupSoftStreakCard()
    {
        _dlrSoftStreakCard.Init(_dailyBonusEvent, _monthlyMileStoneEvent, _dlrSoftStreakProgressLevel);
    }

    private void CheckAndSetupRays()
    {
        // Rays appear only while the card in play is not day 7; unclaimed today they sit on the
        // active card, and claimed today they sit on the next card when that card's data has
        // NextDayRaysActive.
        if (_activeRayCardIndex != -1 && _hardStreak < MAX_HARD_STREAK_CARDS - 1)
        {
            DLRHardStreakCard card = null;
            if (!_dailyBonusEvent.IsRewardClaimedForToday())
            {
                card = _dlrHardStreakCardsArr[_activeRayCardIndex];
            }
            else if (_nextHardStreakCardForAnim.DlrHardStreakCardData.NextDayRaysActive)
            {
                card = _nextHardStreakCardForAnim;
            }
            else
            {
                return;
            }
            _raysImage.transform.localPosition = card.transform.localPosition;
            _raysImage.sprite = _rays.GetAsset();
            _raysImage.gameObject.SetActive(true);
            Sequence s = DOTween.Sequence();
            s.Insert(0f, _raysCanvasGroup.DOFade(1f, 0.1f));
            // One full linear turn every 10 s, looping without end, starting after the 0.1 s
            // fade-in.
            _raysImage.transform.DORotate(new Vector3(0f, 0f, -360), 10f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetDelay(0.1f);
        }
    }

    private void CheckAndSetupSheenAnimation()
    {
        // The sheen plays once, 1 s after show, only on an unclaimed non-day-7 card.
        if (_activeRayCardIndex != -1 && _hardStreak < MAX_HARD_STREAK_CARDS - 1 && !_dailyBonusEvent.IsRewardClaimedForToday())
        {
            Sequence s = DOTween.Sequence();
            s.InsertCallback(1f, () =>
            {
                _currHardStreakCardForAnim.PlayUIShinyAnimation();
            });
        }
    }

    private void SetupAnimationFields()
    {
        // The next card is null when the active index is 6, the last card.
        _currHardStreakCardForAnim = _dlrHardStreakCardsArr[_activeRayCardIndex];
        _currHardStreakCardScaleForAnim = _currHardStreakCardForAnim.transform.localScale;
        _nextHardStreakCardForAnim = (_activeRayCardIndex + 1) <= _dlrHardStreakCardsArr.Length - 1 ? _dlrHardStreakCardsArr[_activeRayCardIndex + 1] : null;
    }

    private IEnumerator SetupCoinsAttractorPosition()
    {
        // Waits for end of frame so CoinPosision reflects the laid-out counter.
        yield return new WaitForEndOfFrame();
        _uiParticleAttractor.transform.position = _coinsCounter.CoinPosision;
    }

    private void OnHardStreakCardClicked()
    {
        // Card taps are ignored when nothing is claimable, so unlike the claim button they never
        // close the popup.
        if (IsNoRewardClaimable())
        {
            return;
        }
        ClaimButtonClicked(true);
    }

    private bool IsNoRewardClaimable()
    {
        return (!_dailyBonusEvent.CanGrantRewardForToday() && !_monthlyMileStoneEvent.CanGrantRewardForToday());
    }

    public void ClaimButtonClicked(bool hardStreakCardClicked = false)
    {
        SoundController.instance.PlayTapSound();
        // Offline: shows a notification and returns without granting or closing.
        if (!UIController.instance.CheckForInternet(false)) {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }
        // With nothing to claim the button acts as "Continue": it tracks "thanks" and closes.
        if (IsNoRewardClaimable())
        {
            SendTracking(hardStreakCardClicked);
            CheckHide();
        }
        else
        {
            // Tracking runs before the grants, so the claim action and the +1 streak counts come
            // from the pre-grant state.
            SendTracking(hardStreakCardClicked);
            FTUEManager.Instance.SetFTUEPlayed("FTUE_DLR_Popup_Seen");
            // Both events are asked to grant; the monthly amount is reread afterwards for the
            // coin-counter arithmetic.
            _dailyBonusEvent.GrantRewardForToday();
            _monthlyMileStoneEvent.GrantRewardForToday();
            _monthlyLoginRewardForToday = _monthlyMileStoneEvent.GetRewardValueForToday();
            StartCoroutine(PlayClaimAnimation());
        }
    }

    private void SendTracking(bool hardStreakCardClicked = false, bool viewTracking = false)
    {
        // Label is "daily_monthly"; for example, a view with streaks 2 and 9 and something
        // claimable sends "3_10".
        int dailyStreak = _hardStreak;
        int monthlyStreak = _softStreak;
        string origin = "";
        WellaLor.TweenedScreen screen = PSScreenManager.GetTopMostTweenedScreen();
        // "main" when the top tweened screen is HomeScreenV2, "game" otherwise.
        if (screen is HomeScreenV2)
        {
            origin = "main";
        }
        else
        {
            origin = "game";
        }
        string action = "view";
        // A claim with both events claimable sends "claim_both", with one claimable "claim", and
        // both add one to each streak; "thanks" replaces the action when nothing can be granted.
        if (!viewTracking && AreBothRewardsClaimable())
        {
            action = "claim_both";
            dailyStreak++;
            monthlyStreak++;
        }
        else if (!viewTracking && IsAnyRewardClaimable())
        {
            action = "claim";
            dailyStreak++;
            monthlyStreak++;
        }

        if (!viewTracking && IsNoRewardClaimable())
        {
            action = "thanks";
        }

        if (viewTracking && IsAnyRewardClaimable())
        {
            dailyStreak++;
            monthlyStreak++;
        }
        
        StringBuilder sb = new StringBuilder();
        sb.Append(dailyStreak);
        sb.Append("_");
        sb.Append(monthlyStreak);
        string streakLabel = sb.ToString();
        // "screen_cta" when the claim came from a card tap, "claim_cta" from the button.
        string ctaLabel = hardStreakCardClicked ? "screen_cta" : "claim_cta";
        Track.TrackCounter("dialog", streakLabel, "daily_bonus", action, origin, ctaLabel,
            _monthlyMileStoneEvent.GetDaysRemaining().ToString(), "", "");
    }


    /// <summary>
    /// Builds one master timeline. Non-day-7: the current card plays at 0 and its wrap-up at 2.5 s,
    /// then either soft streak at 4.427 s and next card at 10 s with the hide at 14 s, or next card
    /// at 6.3 s with the hide at 7 s. Day-7: the art plays at 0.516 s and the wrap-up at 5 s, with
    /// the hide at 6.927 s, or the soft streak at 7 s and the hide at 12.927 s.
    /// </summary>
    private IEnumerator PlayClaimAnimation()
    {
        float timeToHide = 0f;
        Sequence s = DOTween.Sequence();
        s.InsertCallback(0, () =>
        {
            _animationInProgress = true;
        });
        s.Insert(0f, _claimButtonCanvasGroup.DOFade(0f, 0.1f));
        s.InsertCallback(0, () =>
        {
            _comeBackTextObj.gameObject.SetActive(true);
        });
        s.Insert(0f, _comeBackTextCanvasGroup.DOFade(1, 0.1f));
        s.InsertCallback(0.216f, () =>
        {
            _animationOverlayCanvasGroup.gameObject.SetActive(true);
        });
        s.Insert(0.216f, _animationOverlayCanvasGroup.DOFade(1, 0.3f));
        // A null next card also leads into the day-7 branch.
        if (_hardStreak < MAX_HARD_STREAK_CARDS - 1 && _nextHardStreakCardForAnim != null)
        {
            // Marks the next card so its later layout shows rays.
            _nextHardStreakCardForAnim.DlrHardStreakCardData.NextDayRaysActive = true;
            s.Insert(0f, PlayAnimationOnCurrHardStreakCard());
            s.Insert(2.5f, PlayAnimationOnCurrHardStreakCardPostCoinEmission());
            s.InsertCallback(2.5f, () =>
            {
                // The balance already includes both grants; removing both and adding the daily one
                // back leaves the monthly amount out. For example, total 1500, daily 100, monthly
                // 200 shows 1400.
                int totalCoins = Economy.instance.TotalCoins - _dailyLoginRewardForToday - _monthlyLoginRewardForToday;
                CoinsCounter.RaiseOnRefreshEconomy(true, totalCoins + _dailyLoginRewardForToday);
                _coinEmissionObject.SetActive(false);
                
            });
            timeToHide = 4.427f;
            if (IsSoftStreakAnimationRequired())
            {
                s.Insert(4.427f, PlaySoftStreakAnimation());
                s.Insert(10f, PlayAnimationOnNextHardStreakCard());
                timeToHide = 14;
            }
            else
            {
                s.Insert(6.3f, PlayAnimationOnNextHardStreakCard());
                timeToHide = 7f;
            }
        }
        else
        {
            timeToHide = 6.927f;
            s.Insert(0.516f, PlayAnimationOnDay7HardStreakCard());
            s.Insert(5f, PlayAnimationOnCurrHardStreakCardPostCoinEmission());
            if (IsSoftStreakAnimationRequired())
            {
                timeToHide = 12.927f;
                s.Insert(7f, PlaySoftStreakAnimation());
            }
        }
        s.InsertCallback(timeToHide, () =>
        {
            _animationInProgress = false;
            CheckHide();
        });

        // The coroutine only builds the sequence; DOTween runs it and fires the hide callback.
        yield return null;
    }

    private bool IsSoftStreakAnimationRequired()
    {
        // Uses progress read after the grant; the gift-box step plays only when that day number is
        // in daysToGrantRewards.
        return _monthlyMileStoneEvent.EventContextData.daysToGrantRewards.Contains(_monthlyMileStoneEvent.GetCurrentProgress());
    }

    private Sequence PlayAnimationOnCurrHardStreakCard()
    {
        Sequence s = DOTween.Sequence();
        s.InsertCallback(0, () =>
        {
            // Rays at sorting order 2, card at 3 and emitter at 4, all above the overlay.
            _raysCanvas = _raysImage.gameObject.AddComponent<Canvas>();
            _raysCanvas.overrideSorting = true;
            _raysCanvas.sortingOrder = 2;
            _currentHardStreakCardCanvasForAnim = _currHardStreakCardForAnim.gameObject.AddComponent<Canvas>();
            _currentHardStreakCardCanvasForAnim.overrideSorting = true;
            _currentHardStreakCardCanvasForAnim.sortingOrder = 3;
        });
        s.InsertCallback(0.283f, () =>
        {
            SoundController.instance.PlayDLRRewardPopupSound();
        });
        // Pops the card to 1.15 of its stored scale, then settles at 1.08 until the wrap-up
        // sequence restores it.
        s.Insert(0.283f, _currHardStreakCardForAnim.transform.DOScale(_currHardStreakCardScaleForAnim * 1.15f, 0.083f));
        s.Insert(0.366f, _currHardStreakCardForAnim.transform.DOScale(_currHardStreakCardScaleForAnim * 1.08f, 0.13f));
        s.InsertCallback(0.496f, () =>
        {
            _coinEmissionObject.transform.position = _currHardStreakCardForAnim.gameObject.transform.position;
            _coinEmissionObject.SetActive(true);
            _coinEmissionObjCanvasForAnim = _coinEmissionObject.AddComponent<Canvas>();
            _coinEmissionObjCanvasForAnim.overrideSorting = true;
            _coinEmissionObjCanvasForAnim.sortingOrder = 4;
            var shape = _coinEmissionParticleSystem.shape;
            shape.arc = 360f;
            var em = _coinEmissionParticleSystem.emission;
            // Rate is the card reward capped at 25; a reward of 100 emits 25, a reward of 10 emits
            // 10.
            em.rateOverTime = _currHardStreakCardForAnim.Reward > MAX_COINS_PARTICLE_ALLOWED ? MAX_COINS_PARTICLE_ALLOWED : _currHardStreakCardForAnim.Reward;
            SoundController.instance.PlayDLRStarParticlesSound();
        });
        // Rays fade out at 0.8 s and are hidden at 0.9 s; PlayAnimationOnNextHardStreakCard resets
        // their alpha to 1 when it moves them.
        s.Insert(0.8f, _raysCanvasGroup.DOFade(0, 0.1f));
        s.InsertCallback(0.9f, () =>
        {
            _raysImage.gameObject.SetActive(false);
        });
        s.InsertCallback(0.5f, () =>
        {
            _uiParticleAttractor.enabled = true;
        });
        return s;
    }

    private Sequence PlayAnimationOnCurrHardStreakCardPostCoinEmission()
    {
        Sequence s = DOTween.Sequence();
        // Squeezes the card to 0.9 and back to its stored scale while the claimed and tick
        // animations start.
        s.Insert(0f, _currHardStreakCardForAnim.transform.DOScale(_currHardStreakCardScaleForAnim * 0.9f, 0.166f));
        s.Insert(0.166f, _currHardStreakCardForAnim.transform.DOScale(_currHardStreakCardScaleForAnim, 0.216f));
        s.Insert(0, _currHardStreakCardForAnim.PlayClaimedStateAnimation());
        s.Insert(0, _currHardStreakCardForAnim.PlayGreenTickAnimation());
        s.Insert(0, _animationOverlayCanvasGroup.DOFade(0, 0.06f));
        // The clone is made when the sequence is built, not when it plays, so it stays hidden
        // until 0.782 s.
        newGreenTickObj = Instantiate(_currHardStreakCardForAnim.GreenTickObj, _currHardStreakCardForAnim.transform);
        newGreenTickObj.gameObject.SetActive(false);
        newGreenTickObjCanvasGroup = newGreenTickObj.GetComponent<CanvasGroup>();
        newGreenTickObjCanvasGroup.alpha = 1;
        newGreenTickObjCurrScale = newGreenTickObj.localScale;
        
        s.InsertCallback(0.782f, () =>
        {
            newGreenTickObj.gameObject.SetActive(true);
        });
        // The target position is captured at build time; the flight starts at 0.982 s and lasts
        // 0.35 s while the tick grows to 1.8x.
        Vector3 softStreakGreenTickPos = _dlrSoftStreakCard.GreenTickObjRt.position;
        s.InsertCallback(0.982f, () =>
        {
            StartCoroutine(AnimationManager.instance.PlayQuadraticCurveAnimation(newGreenTickObj.gameObject, newGreenTickObj.transform.position, softStreakGreenTickPos, 0.35f, true));
        });
        s.InsertCallback(1.282f, () =>
        {
            SoundController.instance.PlayDLRClaimedTickSound();
        });
        s.Insert(0.982f, newGreenTickObj.DOScale(newGreenTickObjCurrScale * 1.8f, 0.35f));
        // On arrival the clone shrinks to half size and fades in 0.03 s, then the soft-streak tick
        // bounces, ripples and its bar fills from 1.45 s.
        s.Insert(1.382f, newGreenTickObj.DOScale(newGreenTickObjCurrScale * 0.5f, 0.03f));
        s.Insert(1.382f, newGreenTickObjCanvasGroup.DOFade(0, 0.03f));
        
        Vector3 _softStreakGreenTick = _dlrSoftStreakCard.GreenTickObjRt.localScale;
        s.Insert(1.402f, _dlrSoftStreakCard.GreenTickObjRt.DOScale(_softStreakGreenTick * 0.9f, 0.15f));
        s.Insert(1.552f, _dlrSoftStreakCard.GreenTickObjRt.DOScale(_softStreakGreenTick, 0.15f));
        s.Insert(1.402f, _dlrSoftStreakCard.PlayRippleAnimation());
        s.InsertCallback(1.45f, () =>
        {
            _dlrSoftStreakCard.PlayProgressBarFillAnimation();
        });
        s.InsertCallback(1.45f, () =>
        {
            _dlrSoftStreakCard.UpdateFillProgressBarText();
        });
        s.InsertCallback(1.927f, () =>
        {
            // Removing the Canvas ends the sorting override, so the card draws in the popup's
            // order again.
            Canvas cardCanvas = _currHardStreakCardForAnim.GetComponent<Canvas>();
            UnityEngine.Object.Destroy(cardCanvas);
            _currHardStreakCardForAnim.gameObject.SetActive(false);
            _currHardStreakCardForAnim.gameObject.SetActive(true);
        });
        return s;
    }

    private Sequence PlayAnimationOnNextHardStreakCard()
    {
        Sequence s = DOTween.Sequence();
        s.InsertCallback(0f, () =>
        {
            // Lifts the next card to sorting order 3 for its highlight; the Canvas is destroyed at
            // 0.15 s.
            _nextHardStreakCardCanvasForAnim = _nextHardStreakCardForAnim.gameObject.AddComponent<Canvas>();
            _nextHardStreakCardCanvasForAnim.overrideSorting = true;
            _nextHardStreakCardCanvasForAnim.sortingOrder = 3;
        });
        s.Insert(0f, _nextHardStreakCardForAnim.PlayNextHardStreakCardHighlightAnimation());
        // Rays move only onto cards before day 7; their Canvas is removed and alpha restored
        // because the current-card sequence had faded them to 0.
        if (_nextHardStreakCardForAnim.DlrHardStreakCardData.DayNo < MAX_HARD_STREAK_CARDS)
        {
            s.InsertCallback(0f, () =>
            {
                UnityEngine.Object.Destroy(_raysCanvas);
                _raysCanvasGroup.alpha = 1;
                _raysImage.gameObject.SetActive(false);
                _raysImage.transform.localPosition = _nextHardStreakCardForAnim.transform.localPosition;
                _raysImage.gameObject.SetActive(true);
            });
        }
        s.InsertCallback(0.15f, () =>
        {
            UnityEngine.Object.Destroy(_nextHardStreakCardCanvasForAnim);
            _nextHardStreakCardForAnim.gameObject.SetActive(false);
            _nextHardStreakCardForAnim.gameObject.SetActive(true);
        });
        return s;
    }

    private Sequence PlayAnimationOnDay7HardStreakCard()
    {
        // The text is set when the sequence is built, from the current card's reward.
        _hardStreak7DayRewardText.text = _currHardStreakCardForAnim.Reward.ToString();
        Sequence s = DOTween.Sequence();
        s.InsertCallback(0f, () =>
        {
            _hardStreak7DayAnimImage.sprite = _dlr7DayAnimArt.GetAsset();
            // Art starts at 0.3 scale and is made transparent instantly, then grows to 1.75 and
            // settles at 1.65 while fading in.
            _hardStreak7DayAnimImage.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
            _hardStreak7DayAnimImageCanvasGroup.DOFade(0f, 0f);
            _hardStreak7DayAnimImage.gameObject.SetActive(true);
        });
        s.Insert(0f, _hardStreak7DayAnimImage.transform.DOScale(new Vector3(1.75f, 1.75f, 1f), 0.3f));
        s.Insert(0f, _hardStreak7DayAnimImageCanvasGroup.DOFade(1f, 0.25f));
        s.InsertCallback(0.3f, () =>
        {
            SoundController.instance.PlayDLRRewardPopupSound();
        });
        s.Insert(0.3f, _hardStreak7DayAnimImage.transform.DOScale(new Vector3(1.65f, 1.65f, 1f), 0.3f));
        // Reward text rises to local y 240 over 3 s, fading in for 0.8 s and out for 1.6 s.
        s.Insert(0.6f, _hardStreak7DayRewardText.transform.DOLocalMoveY(240f, 3f, false));
        s.Insert(0.6f, _hardStreak7DayRewardTextCanvasGroup.DOFade(1f, 0.8f));
        s.Insert(1.4f, _hardStreak7DayRewardTextCanvasGroup.DOFade(0f, 1.6f));
        s.InsertCallback(1.4f, () =>
        {
            _coinEmissionObject.transform.position = _hardStreak7DayAnimImage.transform.position;
            _coinEmissionObject.SetActive(true);
            var shape = _coinEmissionParticleSystem.shape;
            // Half-circle arc here against the full circle used for other cards; the rate has the
            // same 25 cap and the sorting order is 2.
            shape.arc = 180f;
            var em = _coinEmissionParticleSystem.emission;
            em.rateOverTime = _currHardStreakCardForAnim.Reward > MAX_COINS_PARTICLE_ALLOWED ? MAX_COINS_PARTICLE_ALLOWED : _currHardStreakCardForAnim.Reward;
            _coinEmissionObjCanvasForAnim = _coinEmissionObject.AddComponent<Canvas>();
            _coinEmissionObjCanvasForAnim.overrideSorting = true;
            _coinEmissionObjCanvasForAnim.sortingOrder = 2;
            SoundController.instance.PlayDLRStarParticlesSound();
        });
        s.InsertCallback(1.45f, () =>
        {
            _uiParticleAttractor.enabled = true;
        });
        s.InsertCallback(2.45f, () =>
        {
            // Same counter arithmetic as the non-day-7 path: the balance without today's monthly
            // reward.
            int totalCoins = Economy.instance.TotalCoins - _dailyLoginRewardForToday - _monthlyLoginRewardForToday;
            CoinsCounter.RaiseOnRefreshEconomy(true, totalCoins + _dailyLoginRewardForToday);
        });
        s.Insert(2.45f, _hardStreak7DayAnimImageCanvasGroup.DOFade(0f, 0.8f));
        s.Insert(4f, _animationOverlayCanvasGroup.DOFade(0f, 0.5f));
        return s;
    }

    private Sequence PlaySoftStreakAnimation()
    {
        Sequence s = DOTween.Sequence();
        // Callbacks are listed out of time order; they fire at 0, 0.233 and 0.563 s.
        s.InsertCallback(0, () =>
        {
            _coinsCounterAnimCount = 0;
        });
        s.InsertCallback(0, () =>
        {
            // The gift box gets the coin target; its coin callbacks reach
            // PlayCoinsAttractorAnimation through DLRGiftBoxAnimPopup.
            _dlrSoftStreakCard.PlayGiftBoxAnimation(_coinsCounter.CoinPosision);
        });
        s.InsertCallback(0.563f, () =>
        {
            // Re-inits the card with the level recomputed from post-grant progress.
            _dlrSoftStreakCard.Init(_dailyBonusEvent, _monthlyMileStoneEvent, GetDLRSoftStreakLevelBasedOnCurrentProgress());
        });
        s.InsertCallback(0.233f, () =>
        {
            _coinsCounterCanvasForAnim = _coinsCounter.gameObject.AddComponent<Canvas>();
            _coinsCounterCanvasForAnim.overrideSorting = true;
            _coinsCounterCanvasForAnim.sortingOrder = 3;
            _coinsCounter.gameObject.SetActive(false);
            _coinsCounter.gameObject.SetActive(true);
        });
        return s;
    }

    public void PlayCoinsAttractorAnimation()
    {
        // The first callback after a reset stores the counter's resting scale and plays the grant
        // sound twice, 0.1 s apart.
        if (_coinsCounterAnimCount == 0)
        {
            _coinsCounterScale = _coinsCounter.transform.localScale;
            Sequence s = DOTween.Sequence();
            s.InsertCallback(0f, () =>
            {
                SoundController.instance.PlayDLRCoinGrantSound();
            });
            s.InsertCallback(0.1f, () =>
            {
                SoundController.instance.PlayDLRCoinGrantSound();
            });
        }
        _coinsCounterAnimCount++;
        // Only even-numbered callbacks pulse the counter; calls 1 to 4 pulse on 2 and 4.
        if ((_coinsCounterAnimCount % 2) == 1)
        {
            return;
        }
        Sequence s2 = DOTween.Sequence();
        s2.Insert(0f, _coinsCounter.transform.DOScale(_coinsCounterScale * 1.15f, 0.1f));
        s2.Insert(0.1f, _coinsCounter.transform.DOScale(_coinsCounterScale, 0.1f));
    }

    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
        // Always re-enables notifications, undoing the hide from CheckAndToggleInGameNotifs.
        CheckAndToggleInGameNotifs(true);
    }

    public override bool CheckHide()
    {
        SoundController.instance.PlayDictionaryTapSound();
        // Reports the popup's game action complete before the base hide logic runs.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
        return base.CheckHide();
    }

    public override void HardwareBackButtonPressed()
    {
        if (_animationInProgress)
        {
            // Do nothing
        }
        else
        {
            // Outside the animation, back closes only when nothing is claimable or a day change
            // was seen since Awake.
            if (IsNoRewardClaimable() || _hasDayChanged)
            {
                base.HardwareBackButtonPressed();
            }
        }
    }

    private void OnDestroy()
    {
        _hasDayChanged = false;
        // Removes the static subscriptions added in Awake.
        DLRHardStreakCard.OnHardStreakCardClicked -= OnHardStreakCardClicked;
        DLRGiftBoxAnimPopup.PlayCoinAttractorAnimation -= PlayCoinsAttractorAnimation;
        PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
    }
}
