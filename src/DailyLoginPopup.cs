/*
 * Shows the daily-login streak popup. On show it reads the daily (hard) and monthly (soft) streak
 * progress from the two active events, fills one card per daily reward, and sets the claim button
 * text and progress bar. Claiming grants both events' rewards, bounces the claim button, and when
 * that tween is killed opens DailyLoginRewardPopup from today's card coin. When that popup closes
 * it raises a static event, and this instance answers by playing card highlight, progress fill, an
 * optional mystery-box popup and next-card animations before hiding. The three static events let
 * the other popup and the cards reach the live instance; Awake subscribes the handlers and
 * OnDestroy removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WellaLor.Vfx;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using Helper = WellaLor.Helper;

public class DailyLoginPopup : PopupScreen
{
    #region VARIABLES

    /// <summary>
    /// One card per daily reward, indexed by _hardStreak; the length must equal the reward list
    /// count or SetupHardStreakCards leaves the cards untouched.
    /// </summary>
    [SerializeField] DailyLoginHardStreakCard[] dlrHardStreakCard;
    [SerializeField] DailyLoginSoftStreak dlrSoftStreak;

    [SerializeField] RectTransform panel;
    [SerializeField] WELREREN.WELRERENText claimButtonText;

    [SerializeField] Button claimButton;
    [SerializeField] Button popupBgButton;
    [SerializeField] RectTransform claimButtonRT;

    /// <summary>
    /// The {} placeholder is replaced with the coin amount, e.g. 50 becomes "50 coins".
    /// </summary>
    const string COINS_VALUE = "{} coins";
    const float PANEL_OUTRO_ANIM_DURATION = .2f;

    [SerializeField] CoinsCounter _coinsCounter;
    const float PROGRESS_BAR_ANIMATION_DURATION = .8f;
    const float HIGHLIGHT_PANEL_ANIMATION_DURATION = .4f;

    const float COIN_GRANT_SOUND_DELAY = 0.3f;
    const float REFRESH_ECONOMY_DELAY = 0.0f;
    const float HIGHLIGHT_COINS_DELAY = 0.7f;

    const float CLAIM_BUTTON_TWEEN_DURATION = 0.3f;
    /// <summary>
    /// Added to the fill sequence only when the mystery-box popup opens, so the next-card callback
    /// waits until the box finishes.
    /// </summary>
    const float DAILY_LOGIN_MYSTERY_BOX_TOTAL_DURATION = 5.2f;
    

    /// <summary>
    /// Filled in ClaimButtonClicked after granting, then handed to DailyLoginRewardPopup and to the
    /// mystery-box popup.
    /// </summary>
    int _dailyLoginRewardForToday;
    int _monthlyLoginRewardForToday;
    public DailyBonusEvent DailyBonusEvent;
    public MonthlyMileStoneEvent MonthlyMileStoneEvent;
    private DailyLoginHardStreakCardData dlrCardData;

    #endregion VARIABLES

    #region EVENTS

    /// <summary>
    /// Raised by DailyLoginRewardPopup through RaiseOnPlayCoinBurstAnim and handled here by
    /// InitCoinsCounter, so the counter burst runs on this popup while the reward popup is on top.
    /// </summary>
    static event Action<Vector3, int, int, Action> OnPlayCoinBurstAnimatiom;
    public static void RaiseOnPlayCoinBurstAnim(Vector3 pos, int coinsInitialVal, int coinsFinalValue = -1, Action callback = null)
        => OnPlayCoinBurstAnimatiom?.Invoke(pos, coinsInitialVal, coinsFinalValue, callback);

    /// <summary>
    /// Raised by the cards; the handler claims only when something is still claimable.
    /// </summary>
    static event Action OnHardStreakCardClicked;
    public static void RaiseOnHardStreakCardClicked() => OnHardStreakCardClicked?.Invoke();

    static event Action OnDailyLoginRewardPopupClosed;
    public static void RaiseOnDailyLoginRewardPopupClosed() => OnDailyLoginRewardPopupClosed?.Invoke();

    /// <summary>
    /// Static so callers can check before any popup exists; it depends only on the daily bonus
    /// event.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        return global::DailyBonusEvent.CanClaimDailyLoginReward();
    }

    void Awake()
    {
        // A mismatched event would throw here.
        DailyBonusEvent =
            (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

        MonthlyMileStoneEvent =
            (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");

        // Handlers on static events outlive the instance unless removed, which OnDestroy does with
        // the same three methods.
        OnPlayCoinBurstAnimatiom += InitCoinsCounter;
        OnHardStreakCardClicked += HardStreakCardClicked;
        OnDailyLoginRewardPopupClosed += DailyLoginRewardPopupClosed;
    }

    #endregion EVENTS

    #region NATIVAE

    /// <summary>
    /// -1 until PostShow reads the events' progress.
    /// </summary>
    private int _hardStreak = -1;
    private int _softStreak = -1;
    public override void OutroAnimation(Action outroCallback)
    {
        base.OutroAnimation(outroCallback);
    }

    override public void PostShow()
    {
        // In-game notifications stay off while a reward is pending; DoBeforeHide turns them back
        // on.
        if (IsAnyRewardClaimable())
        {
            GameEvents.RaiseOnToggleInGameNotifs(false);
        }

        if (DailyBonusEvent != null)
        {
            // Progress is the index of today's card before claiming. For example, progress 2
            // unclaimed makes cards 0 and 1 claimed, card 2 active and card 3 the next-day card.
            _hardStreak = DailyBonusEvent.GetCurrentProgress();
            _softStreak = MonthlyMileStoneEvent.GetCurrentProgress();
            
            SetupHardStreakCards();
            // Progress equal to the card count would be past the last card, so the active-card
            // animation is skipped.
            if (_hardStreak < dlrHardStreakCard.Length)
            {
                StartCoroutine(dlrHardStreakCard[_hardStreak].PlayActiveCardScaleAndShineAnimation());
            }
        }

        

        SetupClaimButtonText();
        dlrSoftStreak.SetResetDayText(MonthlyMileStoneEvent.GetDaysRemaining());

        if (MonthlyMileStoneEvent != null)
        {
            SetProgressBar(_softStreak);
        }

        // "main" when the topmost tweened screen is the home screen, otherwise "game". These
        // streak values go out raw, while SendDailyLoginTracking adds one to them.
        string screenNameForTracking = "";

        TweenedScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topScreen is HomeScreenV2)
        {
            screenNameForTracking = "main";
        }
        else
        {
            screenNameForTracking = "game";
        }

        Track.TrackCounter("dialog",
            _hardStreak.ToString(),
            _softStreak.ToString(),
            "daily_bonus",
            "view",
            screenNameForTracking, "", "", "");
    }


    #endregion NATIVE

    #region HELPERS

    /// <summary>
    /// With nothing to claim, a card tap is ignored rather than closing the popup.
    /// </summary>
    void HardStreakCardClicked()
    {
        if (!IsNoRewardClaimable())
        {
            ClaimButtonClicked();
        }
    }

    /// <summary>
    /// A background tap closes the popup only when nothing is claimable, so a pending reward cannot
    /// be dismissed by tapping outside.
    /// </summary>
    public void PopupClicked()
    {
        if (IsNoRewardClaimable())
        {
            CheckHide();
        }
    }

    bool IsAnyRewardClaimable()
    {
        return DailyBonusEvent.CanGrantRewardForToday() || MonthlyMileStoneEvent.CanGrantRewardForToday();
    }

    bool AreBothRewardsClaimable()
    {
        return DailyBonusEvent.CanGrantRewardForToday() && MonthlyMileStoneEvent.CanGrantRewardForToday();
    }

    bool IsNoRewardClaimable()
    {
        return !DailyBonusEvent.CanGrantRewardForToday() && !MonthlyMileStoneEvent.CanGrantRewardForToday();
    }

    public void ClaimButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Going offline blocks only an actual claim. With nothing claimable, the flow falls
        // through to closing, even offline.
        if (!UIController.instance.CheckForInternet(false) && !IsNoRewardClaimable())
        {
            GameEvents.RaiseOnInGameNotifTrigger(
            InGameNotifType.Internet,
            "You are offline. Please check your internet."
            );

            return;
        }

        if (IsNoRewardClaimable())
        {
            CheckHide();
            return;
        }

        // ---Giving rewards---
        SendDailyLoginTracking();
        FTUEManager.Instance.SetFTUEPlayed("FTUE_DLR_Popup_Seen");
        // After granting, IsNoRewardClaimable turns true, so a background tap would hide the popup
        // mid-sequence. Disabling the button here, and the claim button below, blocks that and a
        // second claim.
        popupBgButton.enabled = false;
        DailyBonusEvent.GrantRewardForToday();
        MonthlyMileStoneEvent.GrantRewardForToday();
        // Read after granting so the values match what was just given for today.
        _dailyLoginRewardForToday = DailyBonusEvent.GetRewardValueForToday();
        _monthlyLoginRewardForToday = MonthlyMileStoneEvent.GetRewardValueForToday();
        claimButton.enabled = false;
        PlayClaimButtonTapTween();
    }

    void PlayClaimButtonTapTween()
    {
        float time = 0f;
        Sequence sequence = DOTween.Sequence();
        // The button scales to 0.8 over 0.3 s, then back to 1 with an overshoot ease from 0.3 s to
        // 0.6 s.
        sequence.Insert(time, claimButtonRT.DOScale(0.8f, CLAIM_BUTTON_TWEEN_DURATION));
        sequence.Insert(time + CLAIM_BUTTON_TWEEN_DURATION, claimButtonRT.DOScale(1f, CLAIM_BUTTON_TWEEN_DURATION).SetEase(Ease.OutBack));
        // DOTween kills a sequence when it completes by default, so this runs once the bounce
        // ends. Today's card coin transform becomes the reward popup's starting coin position.
        sequence.OnKill(() => {
            claimButton.gameObject.SetActive(false);
            PSScreenManager.ShowPopup<DailyLoginRewardPopup>(DailyBonusEvent, MonthlyMileStoneEvent, _dailyLoginRewardForToday, _monthlyLoginRewardForToday, dlrHardStreakCard[_hardStreak].CoinTransform, _hardStreak);
        });
    }

    void SendDailyLoginTracking()
    {
        string screenNameForTracking = "";

        TweenedScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topScreen is HomeScreenV2)
        {
            screenNameForTracking = "main";
        }
        else
        {
            screenNameForTracking = "game";
        }

        string actionToTrack = "view";

        // Both claimable gives "claim_both" and only one gives "claim". The later check overrides
        // with "thanks" when neither is claimable.
        if (AreBothRewardsClaimable())
        {
            actionToTrack = "claim_both";
        }
        else if (IsAnyRewardClaimable())
        {
            actionToTrack = "claim";
        }

        if (IsNoRewardClaimable())
        {
            actionToTrack = "thanks";
        }


        // One is added to report one-based days, e.g. progress 2 is sent as "3".
        Track.TrackCounter("dialog",
            (_hardStreak + 1).ToString(),
            (_softStreak + 1).ToString(),
            "daily_bonus",
            actionToTrack,
            screenNameForTracking, "", "", "");
    }

    void PlayProgressbarFillAnimation()
    {
        /// Play the panel/card animations.
        /// Set the current card to done.
        /// Play the progress fill animation in the go to the next bonus.
        /// Set the next card to bonus active.
        /// Send event to close the popup.

        Sequence sequence = DOTween.Sequence();
        // Timeline: highlight at 0.5 s and fill at 0.9 s. The optional mystery box comes at 1.7 s,
        // and the next card at 1.7 s, or at 6.9 s when the box was shown. AppendInterval then adds
        // 0.8 s past the last callback, so the popup hides at 2.5 s or 7.7 s.
        float time = 0.5f;

        sequence.InsertCallback(time, () => {
            StartCoroutine(dlrHardStreakCard[_hardStreak].PlayHighlightPanelAnimation());
        });
        time += HIGHLIGHT_PANEL_ANIMATION_DURATION;

        sequence.InsertCallback(time, () => {
            // _softStreak is the value read in PostShow before granting, so the fill starts from
            // yesterday's position and flies from today's card coin.
            dlrSoftStreak.PlayProgressbarFillAnimation(dlrHardStreakCard[_hardStreak].CoinTransform.position, _softStreak);
        });
        time += PROGRESS_BAR_ANIMATION_DURATION;

        // Progress is read again here, after granting, and checked against the reward days. Its
        // index in that list picks the giftbox, e.g. days [7, 14] with progress 14 gives giftbox
        // 1.
        if (MonthlyMileStoneEvent.EventContextData.daysToGrantRewards.Contains(MonthlyMileStoneEvent.GetCurrentProgress()))
        {
            sequence.InsertCallback(time, () => {
                RectTransform targetGiftbox = dlrSoftStreak.GetRectTransformForGiftbox(MonthlyMileStoneEvent.EventContextData.daysToGrantRewards.IndexOf(MonthlyMileStoneEvent.GetCurrentProgress()));
                PSScreenManager.ShowPopup<DailyLoginMysteryBoxPopup>(_monthlyLoginRewardForToday, targetGiftbox);
            });
            time += DAILY_LOGIN_MYSTERY_BOX_TOTAL_DURATION;
        }

        sequence.InsertCallback(time, () => {
            // The last card has no successor, so no next-day card is lit.
            if (_hardStreak + 1 < dlrHardStreakCard.Length)
            {
                DailyLoginHardStreakCardData data = new DailyLoginHardStreakCardData();
                data.nextDayRaysActive = true;
                dlrHardStreakCard[_hardStreak + 1].Init(data);

                StartCoroutine(dlrHardStreakCard[_hardStreak + 1].PlayNextPanelScaleAnimation());
            }

        });
        sequence.AppendInterval(PROGRESS_BAR_ANIMATION_DURATION);
            // Fires when the sequence completes, hiding the popup and reporting the game action as
            // done.
            sequence.OnKill(() => HidePopup());
    }

    
    /// <summary>
    /// Raised by DailyLoginRewardPopup.ClosePopup.
    /// </summary>
    void DailyLoginRewardPopupClosed() => PlayProgressbarFillAnimation();

    void SetupHardStreakCards()
    {
        List<ClassicEventReward> hardStreak = DailyBonusEvent.GetAllMileStoneRewards();

        if (hardStreak.Count != dlrHardStreakCard.Length)
        {
            return;
        }

        for (int i = 0; i < dlrHardStreakCard.Length; i++)
        {
            // A fresh object per card so flags set for one card do not carry to the next.
            dlrCardData = new DailyLoginHardStreakCardData();

            ClassicEventReward cardReward = hardStreak[i];

            // Each reward must have a "Coins" entry, or the dictionary lookup throws.
            dlrCardData.coins = COINS_VALUE.Replace("{}", cardReward.consumables["Coins"].ToString());
            dlrCardData.coinStackSpriteIndex = i;

            if(!DailyBonusEvent.IsRewardClaimedForToday())
            {
                if (i < _hardStreak)
                {
                    dlrCardData.claimed = true;

                }
                else if (i == _hardStreak)
                {
                    dlrCardData.active = true;
                }
                else if (i == _hardStreak + 1)
                {
                    dlrCardData.isNextDayCard = true;
                }
            }
            else
            {
                // Once claimed, progress has already advanced, so today's card is _hardStreak - 1.
                // For example, progress 3 claimed gives cards 0–1 claimed, card 2 claimed and
                // active, and card 3 next-day with rays.
                if (i < _hardStreak - 1)
                {
                    dlrCardData.claimed = true;
                }
                else if (i == _hardStreak - 1)
                {
                    dlrCardData.claimed = true;
                    dlrCardData.active = true;
                }
                else if (i == _hardStreak)
                {
                    dlrCardData.isNextDayCard = true;
                    dlrCardData.nextDayRaysActive = true;
                }
            }

            dlrHardStreakCard[i].Init(dlrCardData);
        }

    }

    void SetupClaimButtonText()
    {
        // "Claim" when either event can still grant, "Okay!" when neither can.
        if (AreBothRewardsClaimable() || IsAnyRewardClaimable())
        {
            claimButtonText.text = "Claim";
        }
        else if (IsNoRewardClaimable())
        {
            claimButtonText.text = "Okay!";
        }
    }

    public void InfoButtonClicked()
    {
        string screenNameForTracking = "";

        TweenedScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topScreen is HomeScreenV2)
        {
            screenNameForTracking = "main";
        }
        else
        {
            screenNameForTracking = "game";
        }

        string actionToTrack = "info";

        Track.TrackCounter("dialog",
            _hardStreak.ToString(),
            _softStreak.ToString(),
            "daily_bonus",
            actionToTrack,
            screenNameForTracking, "", "", "");

        // Opens the help center with this article title.
        Util.ShowHelpCenter("What is Owly's Daily Gift?", true);
    }

    /// <summary>
    /// The defaults apply only to direct calls; the static event always supplies all four
    /// arguments.
    /// </summary>
    void InitCoinsCounter(Vector3 pos, int coinsInitialValue = 100, int coinsFinalValue = -1, Action callback = null)
    {
        CoinsCounter.RaiseOnInitCoinsCounter(coinsInitialValue, false);
        StartCoroutine(PlayCoinBurstAnimation(pos, coinsFinalValue, callback));
    }

    /// <summary>
    /// Timeline: highlight the counter and burst 15 coins from pos. After 0.3 s play the grant
    /// sound, then refresh the economy display to coinsFinalValue. After a further 0.7 s drop the
    /// highlight and run the callback.
    /// </summary>
    IEnumerator PlayCoinBurstAnimation(Vector3 pos, int coinsFinalValue, Action callback = null)
    {
        CoinsCounter.RaiseOnHighlightCoinsCounter(true);
        CoinsCounter.RaiseCoinBurstAnimation(15, pos);
        yield return new WaitForSeconds(COIN_GRANT_SOUND_DELAY);
        SoundController.instance.PlayDLRCoinGrantSound();
        yield return new WaitForSeconds(REFRESH_ECONOMY_DELAY);
        CoinsCounter.RaiseOnRefreshEconomy(true, coinsFinalValue);
        yield return new WaitForSeconds(HIGHLIGHT_COINS_DELAY);

        CoinsCounter.RaiseOnHighlightCoinsCounter(false);
        callback?.Invoke();
    }

    #endregion HELPER

    void SetProgressBar(int softStreak)
    {
        if(dlrSoftStreak != null)
        {
            dlrSoftStreak.SetProgressBar(softStreak);
        }
    }

    /// <summary>
    /// Overridden to do nothing, so the hardware back button cannot close this popup.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        return;
    }

    void HidePopup()
    {
        CheckHide();
        // Signals that the board popup flow has finished, after the hide has been requested.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
    }

    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
        // Runs on every hide, undoing the notification toggle made in PostShow.
        GameEvents.RaiseOnToggleInGameNotifs(true);
    }

    void OnDestroy()
    {
        OnPlayCoinBurstAnimatiom -= InitCoinsCounter;
        OnHardStreakCardClicked -= HardStreakCardClicked;
        OnDailyLoginRewardPopupClosed -= DailyLoginRewardPopupClosed;
    }
}
