/*
 * Shows the coins just granted for today's daily-login card and can offer a rewarded video for
 * extra coins. Initialize takes six positional parameters from DailyLoginPopup. PostShow sets the
 * sprite, texts, coin start position and spinning rays, then the intro coroutine moves the coin
 * into place and runs a counter animation that asks DailyLoginPopup for a coin burst. After that
 * burst it either shows the get-reward and no-thanks buttons, when the experiment toggle and ad
 * availability allow, or closes. A successful video adds coins and bursts again before closing;
 * each close path goes through ClosePopup, which lets DailyLoginPopup continue its sequence.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using WellaLor;
using Helper = WellaLor.Helper;
using WELREREN;

public class DailyLoginRewardPopup : PopupScreen
{
    [SerializeField] WELRERENText rewardValue;
    [SerializeField] WELRERENText multiplier;
    [SerializeField] WELRERENText adderText;
    [SerializeField] WELRERENImage coinImage;
    [SerializeField] RectTransform coinImageRT;

    [SerializeField] GameObject getRewardButton;
    [SerializeField] GameObject noThanksButton;
    [SerializeField] GameObject giftReminderSection;

    [SerializeField] RectTransform bgRays;

    [SerializeField] CanvasGroup panelCG;
    [SerializeField] WELRERENText totalCoinsAdded;
    [SerializeField] GameObject comeBackText;

    [SerializeField] RectTransform coinImageFinalPosRT;

    [SerializeField] ParticleSystem particles;
    [SerializeField] CanvasGroup coinImageCG;

    [SerializeField] GameObject day7CoinImage;
    [SerializeField] WELRERENText day7Multiplier;
    [SerializeField] GameObject multiplierSection;
    [SerializeField] GameObject adderSection;

    DG.Tweening.Tween _bgTween;

    DailyBonusEvent DailyBonusEvent;
    MonthlyMileStoneEvent MonthlyMileStoneEvent;
    int _dailyLoginRewardForToday;
    int _monthlyLoginRewardForToday;
    /// <summary>
    /// -1 until SetupMultiplierValue reads the runtime values for the current experiment group.
    /// </summary>
    int _multiplier = -1;
    int _bonusAward = -1;
    /// <summary>
    /// Set when the video is watched so the closed event that follows does not shut the popup
    /// before the bonus burst ends.
    /// </summary>
    bool W2eVideoWatchedSuccessful = false;

    Transform CoinPosition;
    int _hardStreak;

    Sprite coinStackSprite;
    string coinStackSpriteName;

    /// <summary>
    /// %INDEX% becomes _hardStreak + 1, e.g. streak 0 loads "coin_stack_1".
    /// </summary>
    const string COIN_STACK_SPRITE_NAME = "coin_stack_%INDEX%";
    readonly string REWARD_VALUE = "You have earned {} coins!";
    readonly string MULTIPLIER_VALUE = "{}X";
    readonly string BONUS_AWARD = "{}+";
    readonly string TOTAL_COINS_EARNED = "+{}";
    readonly string BONUS_AWARD_ADDER = "Get +{} Coins";
    readonly Vector3 RAYS_ROTATE_ANGLE = new Vector3(0f, 0f, 30f);
    readonly Vector3 COIN_IMAGE_INITIAL_SCALE = new Vector3(4f, 4f);

    const float COIN_BURST_ANIMATION_DURATION = 1f;
    const float RAYS_ROTATE_DURATION = .3f;
    const float OUTRO_ANIMATION_DURATION = 0.5f;
    const float COIN_IMAGE_FINAL_SCALE = 1.6f;
    const float COIN_IMAGE_SCALE_DURATION = .3f;
    const float COIN_BURST_ANIMATION_CUSTOM_DURATION = 0.9f;
    const float COIN_IMAGE_SCALE_DOWN_DURATION_DURATION = 0.2f;
    const float COIN_IMAGE_SCALE_DOWN_TIME = 1.4f;
    const float COINS_BURST_CUSTOM_WAIT = 1.8f;
    const float COIN_GRANT_SOUND_DELAY = 0.3f;
    /// <summary>
    /// Index of the last card; at this value the day-7 image replaces the coin stack.
    /// </summary>
    const int MAX_HARDSTREAK_LIMIT = 6;

    /// <summary>
    /// Loaded on first use and cached. coinStackSpriteName must be set beforehand, which
    /// SetCoinStackImage does.
    /// </summary>
    Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, coinStackSpriteName, "common", true);
            }
            return coinStackSprite;
        }
    }    

    /// <summary>
    /// The order must match DailyLoginPopup's ShowPopup call: daily event, monthly event, daily
    /// reward, monthly reward, coin transform and hard streak index. A mismatched type throws on
    /// the cast.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        DailyBonusEvent = (DailyBonusEvent)parameters[0];
        MonthlyMileStoneEvent = (MonthlyMileStoneEvent)parameters[1];
        _dailyLoginRewardForToday = (int)parameters[2];
        _monthlyLoginRewardForToday = (int)parameters[3];
        CoinPosition = (Transform)parameters[4];
        _hardStreak = (int)parameters[5];
        return base.Initialize(parameters);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // Fades the panel out over 0.5 s and only then runs the hide callback.
        panelCG.DOFade(0f, OUTRO_ANIMATION_DURATION).OnComplete(() => outroCallback());
    }

    public override void PostShow()
    {
        SoundController.instance.PlayDLRRewardPopupSound();
        SetCoinStackImage();
        SetupRewardValue();
        SetupMultiplierValue();
        SetupCoinPosition();
        SetupTotalCoinsEarnedText(_dailyLoginRewardForToday);
        // An incremental loop adds 30° every 0.3 s, so the rays spin continuously until the tween
        // is stopped.
        _bgTween = bgRays.DORotate(RAYS_ROTATE_ANGLE, RAYS_ROTATE_DURATION, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

        PlayIntroAnimation();
        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "view", "", "", "", "");
    }

    void SetupCoinPosition()
    {
        // The coin starts exactly on the tapped card's coin, then the intro moves it to its final
        // spot.
        coinImage.transform.position = CoinPosition.position;
        coinImage.transform.localScale = Vector3.one;

        if (_hardStreak < 2)
        {
            // A zero-duration tween snaps the rays to y = 45 at once, only for the first two
            // cards.
            bgRays.DOLocalMoveY(45f, 0f);
        }

        if(_hardStreak == MAX_HARDSTREAK_LIMIT)
        {
            day7CoinImage.transform.position = CoinPosition.position;
            day7CoinImage.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Timeline: 0.3 s, particles on at 5x speed; 0.3 s, coin canvas group off; 0.9 s, coin burst;
    /// 1 s, then buttons or close, about 2.5 s in all.
    /// </summary>
    IEnumerator PlayCoinsCounterAnimation(int coinsInitialValue, int coinsFinalValue = -1)
    {
        yield return new WaitForSeconds(COIN_GRANT_SOUND_DELAY);
        particles.gameObject.SetActive(true);
        particles.playbackSpeed = 5f;
        particles.DOPlay();
        yield return new WaitForSeconds(COIN_GRANT_SOUND_DELAY);
        coinImageCG.enabled = false;
        yield return new WaitForSeconds(COIN_BURST_ANIMATION_CUSTOM_DURATION);
        // No callback is passed, so this burst does not close the popup; the buttons or ClosePopup
        // below decide that.
        DailyLoginPopup.RaiseOnPlayCoinBurstAnim(coinImage.transform.position, coinsInitialValue, coinsFinalValue);
        yield return new WaitForSeconds(COIN_BURST_ANIMATION_DURATION);
        if (CanShowW2EButtons() && GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            getRewardButton.SetActive(true);
            noThanksButton.SetActive(true);
        }
        else
        {
            ClosePopup();
        }
    }

    bool CanShowW2EButtons()
    {
        // Only experiment groups 1 and 2 can offer the video, each through its own toggle; any
        // other group never does.
        return (Experiments.DailyBonus == 1 && RuntimeWrapper.DlrW2EToggleV1.toggleW2E) ||
            (Experiments.DailyBonus == 2 && RuntimeWrapper.DlrW2EToggleV2.toggleW2E);
    }

    void SetupRewardValue(int rewardedVideoReward = 0)
    {
        // Zero means no video bonus, so the text shows today's daily reward instead.
        string rewardValueString = REWARD_VALUE.Replace("{}", rewardedVideoReward != 0 ? rewardedVideoReward.ToString() : _dailyLoginRewardForToday.ToString());
        rewardValue.text = rewardValueString;
    }

    void SetupMultiplierValue()
    {
        // Both values come from the runtime table entry for the current experiment group.
        _multiplier = RuntimeWrapper.DailyBonusRuntimeValues[Experiments.DailyBonus].multiplier;
        _bonusAward = RuntimeWrapper.DailyBonusRuntimeValues[Experiments.DailyBonus].bonusAward;

        string bonusText = null;

        // A multiplier above 1 shows the "3X"-style section; otherwise the flat bonus shows, e.g.
        // 50 gives "Get +50 Coins".
        if (_multiplier > 1)
        {
            bonusText = MULTIPLIER_VALUE.Replace("{}", _multiplier.ToString());
            multiplier.text = bonusText;

            multiplierSection.SetActive(true);
            adderSection.SetActive(false);
        }
        else
        {
            bonusText = BONUS_AWARD_ADDER.Replace("{}", _bonusAward.ToString());
            adderText.text = bonusText;

            multiplierSection.SetActive(false);
            adderSection.SetActive(true);
        }
    }

    public void GetRewardsClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(
            InGameNotifType.Internet,
            "You are offline. Please check your internet.");

            return;
        }
        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            // Any earlier subscription is removed first, so DoBeforeHide's single removal suffices.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;

            GamesAdsManager.instance.ShowRewardedVideoAd();
        }
        else
        {
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "daily_bonus", "", "", "");
        }
        // The click events are tracked on every tap, including when no video was available.
        Track.TrackCounter("dialog", "", "", "w2e", "click", "daily_bonus", "", "", "");
        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "w2e", "", "", "", "");
    }

    void RewardedVideoWatched()
    {

        W2eVideoWatchedSuccessful = true;
        // TotalCoins already includes both rewards granted earlier, so subtracting them gives the
        // pre-claim balance, e.g. 1000 − 20 − 50 = 930.
        int previousCoins = Economy.instance.TotalCoins - _monthlyLoginRewardForToday - _dailyLoginRewardForToday;
        // With multiplier 3 and a daily reward of 50, this adds 100 so the daily total is 150;
        // without a multiplier it adds the flat bonus.
        int addedCoins = _multiplier > 1 ? _dailyLoginRewardForToday * (_multiplier - 1) : _bonusAward;

        SetupTotalCoinsEarnedText(addedCoins);
        Economy.instance.AddCoins(addedCoins);
        getRewardButton.SetActive(false);
        noThanksButton.SetActive(false);
        SetupRewardValue(addedCoins);

        // Continuing the example, the counter runs from 980 to 1080 with the monthly reward left
        // out.
        int coinsInitialValue = previousCoins + _dailyLoginRewardForToday;
        int coinsFinalValue = previousCoins + _dailyLoginRewardForToday + addedCoins;
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "daily_bonus", "", "", "");
        Track.TrackCounter("dialog", "", "", "w2e", "success", "daily_bonus", "", "", "");
        Track.TrackCounter("cash", "earn", "w2e", "daily_bonus", coinsFinalValue.ToString(), addedCoins.ToString(), "", "", "");
        StartCoroutine(PlayCoinBurstAnim(coinsInitialValue, coinsFinalValue));
    }

    IEnumerator PlayCoinBurstAnim(int initialValue, int finalValue)
    {
        DailyLoginPopup.RaiseOnPlayCoinBurstAnim(coinImage.transform.position, initialValue, finalValue, () =>
        {
            // Invoke looks the method up by name, so renaming ClosePopup would break this. It
            // closes 1.4 s after the burst callback.
            Invoke("ClosePopup", COIN_IMAGE_SCALE_DOWN_TIME);
        });

        yield return null;
    }

    void RewardedVideoClosed()
    {
        // The closed event follows a successful watch too; the flag keeps the popup open so the
        // bonus burst can finish.
        if (W2eVideoWatchedSuccessful)
        {
            return;
        }
        ClosePopup();
    }

    void SetupTotalCoinsEarnedText(int coins)
    {
        string coinsText = TOTAL_COINS_EARNED.Replace("{}", coins.ToString());
        totalCoinsAdded.text = coinsText;
        // The same "+N" text feeds the day-7 label so either layout shows the amount.
        day7Multiplier.text = coinsText;
    }

    void SetCoinStackImage()
    {
        // Cards before the last use a numbered coin stack sprite; the last card swaps to the day-7
        // image.
        if (_hardStreak < MAX_HARDSTREAK_LIMIT)
        {
            coinStackSpriteName = COIN_STACK_SPRITE_NAME.Replace("%INDEX%", (_hardStreak + 1).ToString());
            coinImage.sprite = CoinStackSprite;
        }
        else
        {
            day7CoinImage.SetActive(true);
            coinImage.gameObject.SetActive(false);
        }
    }

    public void NoThanksButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "reward_claim_popup", "no_thanks", "", "", "", "");
        ClosePopup();
    }

    public void PlayIntroAnimation()
    {
        StartCoroutine(PlayIntroAnimCoroutine());
    }

    IEnumerator PlayIntroAnimCoroutine()
    {
        // When the nearest monthly reward day is tomorrow, the gift reminder replaces the
        // come-back text.
        if (MonthlyMileStoneEvent.GetClosestRewardDay() == MonthlyMileStoneEvent.GetCurrentProgress() + 1)
        {
            giftReminderSection.SetActive(true);
            comeBackText.SetActive(false);
        }
        getRewardButton.SetActive(false);
        noThanksButton.SetActive(false);

        if (_hardStreak < MAX_HARDSTREAK_LIMIT)
        {
            coinImageRT.DOScale(COIN_IMAGE_FINAL_SCALE, COIN_IMAGE_SCALE_DURATION);
            coinImageRT.DOMove(coinImageFinalPosRT.position, COIN_IMAGE_SCALE_DURATION);
            yield return new WaitForSeconds(COIN_IMAGE_SCALE_DURATION);

            coinImageRT.DOScale(1.4f, COIN_IMAGE_SCALE_DOWN_DURATION_DURATION);
        }
        else
        {
            day7CoinImage.GetComponent<RectTransform>().DOMove(coinImageFinalPosRT.position, COIN_IMAGE_SCALE_DURATION);
        }
        panelCG.DOFade(1, OUTRO_ANIMATION_DURATION);
        // The counter goes from the balance before both rewards to the balance minus the monthly
        // reward, e.g. 1000, 50 daily and 20 monthly gives 930 to 980.
        StartCoroutine(PlayCoinsCounterAnimation(Economy.instance.TotalCoins - _dailyLoginRewardForToday - _monthlyLoginRewardForToday, Economy.instance.TotalCoins - _monthlyLoginRewardForToday));
        yield return new WaitForSeconds(COINS_BURST_CUSTOM_WAIT);
    }

    public override void DoBeforeHide()
    {
        // Removes the ad handlers on hide so a later ad result cannot reach this popup.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
    }

    public override void HardwareBackButtonPressed()
    {
        return;
    }

    void ClosePopup()
    {
        // The event is raised before hiding so DailyLoginPopup starts its fill sequence as this
        // popup fades.
        DailyLoginPopup.RaiseOnDailyLoginRewardPopupClosed();
        CheckHide();
    }
}
