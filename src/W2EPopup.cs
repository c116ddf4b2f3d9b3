/*
 * Offers extra coins for watching a rewarded ad when the player runs low. CanShowPopup is the
 * static gate checked before showing it; PostShow records the show time that drives its cooldown
 * and fills in the reward text. The watch button subscribes to the ad manager's static events and
 * grants coins when an ad finishes. When the ad closes, it re-enables the button, or hides the
 * popup once the limited-ad allowance is used up.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class W2EPopup : PopupScreen
{
    [SerializeField] private Button w2eButton;
    [SerializeField] private TMP_Text description;
    [SerializeField] private Image coinStack;
    private Sprite coinStackSprite;

    private const string DESCRIPTION_TEXT = "Watch to earn %COINS% coins!";

    /// <summary>
    /// Value of Runtime.W2EPayerFlag that keeps the popup away from paying players.
    /// </summary>
    private const int DONT_SHOW_POPUP_TO_PAYERS = 0;

    /// <summary>
    /// Loads the sprite from the asset bundle on first use and reuses the cached one afterwards.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2", "artbundle", true);
            }

            return coinStackSprite;
        }
    }

    /// <summary>
    /// True only when every check passes, in this order: no mini store popup due, experiment value
    /// exactly 2, not a blocked payer, coins below the minimum, cooldown over, a rewarded ad ready
    /// and limited-ad allowance left.
    /// </summary>
    public static bool CanShowPopup()
    {
        // Ad will not be shown if the popup is going to be shown for users having iaps.
        if (MiniStorePopup.CanShowMiniStorePopup())
        {
            return false;
        }

        // W2E ads are turned off by experiment.
        if (Experiments.W2EAds != 2)
        {
            return false;
        }

        // Payers, if prevented from showing pop up, return false.
        if (Runtime.W2EPayerFlag == DONT_SHOW_POPUP_TO_PAYERS && Game.GameInstance.IsPayer)
        {
            return false;
        }

        // User has enough coins.
        if (Economy.instance.TotalCoins >= Runtime.W2EMinCoins)
        {
            return false;
        }

        // Prevent showing W2E popup too frequently.
        if (IsPopupInVisibilityCooldown())
        {
            return false;
        }

        // Cannot play rewarded ad when it is not ready.
        if (!GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            return false;
        }

        // Limited Rewarded Ad limits reached.
        if (!GamesAdsManager.instance.CanWatchLimitedRewardedAd())
        {
            return false;
        }

        return true;
    }

    private static bool IsPopupInVisibilityCooldown()
    {
        long lastPopupShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<W2EPopup>();

        // Hours are converted to seconds, so 6 hours gives 21600; the popup stays in cooldown
        // until that much time has passed since the stored show time.
        return PSUtil.passesBasicSyncChecks(lastPopupShownTimestamp, Runtime.W2EPopupCooldownInHours * PSConstants.SECONDS_IN_HOUR, false)
            ? false // Not in cooldown as recency has crossed cooldown
            : true; // In cooldown
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "w2e_prompt", "view");
        coinStack.sprite = CoinStackSprite;
        // Each show restarts the cooldown that CanShowPopup checks.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<W2EPopup>(PSUtil.GetCurrentTimestamp());
        SetDescriptionText();
        base.PostShow();
    }

    private void SetDescriptionText()
    {
        // Picks the reward the same way as RewardedVideoWatched, so the promised and granted
        // amounts match while the runtime values are unchanged.
        int reward = Game.GameInstance.IsPayer ? Runtime.W2ERewardForPayer : Runtime.W2ERewardForNonPayer;

        description.text = DESCRIPTION_TEXT.Replace("%COINS%", reward.ToString());
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "w2e_prompt", "close");
        CheckHide();
    }

    public void W2EButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null);
            return;
        }

        Track.TrackCounter("dialog", "", "", "w2e", "click", "prompt");
        Track.TrackCounter("dialog", "", "", "w2e_prompt", "w2e");

        if (GamesAdsManager.instance.CanShowRewardedVideoAd())
        {
            // Removing before adding leaves one subscription per handler even after repeated
            // clicks.
            GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += RewardedVideoWatched;
            GamesAdsManager.OnRewardedVideoClosedEvent += RewardedVideoClosed;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            // Disabled while the ad plays; RewardedVideoClosed decides whether it comes back.
            w2eButton.interactable = false;
            Track.TrackCounter("dialog", "", "", "w2e", "success", "prompt");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "prompt");
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "prompt");
            UIController.instance.ShowToaster("Video not available. Try again later.", Toaster.Type.INFO, 2f);
        }
    }

    private void RewardedVideoWatched()
    {
        int reward = Game.GameInstance.IsPayer ? Runtime.W2ERewardForPayer : Runtime.W2ERewardForNonPayer;

        Economy.instance.AddCoins(reward, "earn", "w2e", "prompt");
        CoinsCounter.RaiseCoinBurstAnimation(reward, coinStack.transform.position, null, null, true, 1f, true);
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "prompt");
    }

    /// <summary>
    /// Once the allowance is used up, the popup hides instead of offering another ad.
    /// </summary>
    private void RewardedVideoClosed()
    {
        if (GamesAdsManager.instance.CanWatchLimitedRewardedAd())
        {
            w2eButton.interactable = true;
        }
        else
        {
            CheckHide();
        }
    }

    private void OnDestroy()
    {
        // The ad manager's events are static and would otherwise keep calling handlers on a
        // destroyed popup.
        GamesAdsManager.OnSuccessfullRewardedVideoWatched -= RewardedVideoWatched;
        GamesAdsManager.OnRewardedVideoClosedEvent -= RewardedVideoClosed;
    }
}
