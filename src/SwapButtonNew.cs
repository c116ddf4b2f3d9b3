/*
 * Drives a swap button through two static events shared by every live instance.
 * RaiseOnSwapButtonShown hands each active instance a MultiPlayerGame, and from that game it lays
 * out either numbered free-swap badges or, once no free swaps remain, a disabled swap button with
 * a coin button and a rewarded-video button. RaiseOnToggleSwapButtonState only dims or restores
 * the button through its canvas group. The video and coin click handlers log tracking counters,
 * check their own conditions, and forward to BaseGameboardScreen.RaiseOnSwapClicked with true for
 * video and false for coins. mpGame is set only by the shown event, so the click handlers read
 * whatever game that event last delivered.
 */
using System;
using LormerenExtensions;
using SimpleJackpot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LeTai.Effects;
using WELREREN;
using Image = UnityEngine.UI.Image;

public class SwapButtonNew : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERNECES")]
    [SerializeField] private WELRERENText infoText;
    [SerializeField] private WELRERENImage[] freeSwapImages;
    [SerializeField] private WELRERENText[] freeSwapTexts;
    [SerializeField] private WELRERENGradient[] freeSwapUIGradients;
    [SerializeField] private UIGradientColor enabledColor;
    [SerializeField] private UIGradientColor disabledColor;
    [SerializeField] private UnityEngine.UI.Shadow[] freeSwapShadows;
    [SerializeField] private UnityEngine.UI.HorizontalLayoutGroup infoLayout;
    [SerializeField] private CanvasGroup swapButtonCanvasGroup;
    [SerializeField] private GameObject coinButton;
    [SerializeField] private UnityEngine.UI.Button videoButton;
    [SerializeField] private WELRERENText coinValueText;
    [SerializeField] private GameObject videoDisabledImage;
    [SerializeField] private WELRERENImage buttonBgImage;
    [SerializeField] private WELRERENGradient buttonBGradient;
    [SerializeField] private UnityEngine.UI.Button swapButton;
    [SerializeField] private RectTransform swapLabelRectTransform;

    /// <summary>
    /// DISBALED_SPRITE serves as the button background while free swaps remain and as the sprite of
    /// used badges; OVAL_BUTTON_SPRITE replaces the background once none remain.
    /// </summary>
    private const string DISBALED_SPRITE = "OvalButtonWithShadow";
    private const string OVAL_BUTTON_SPRITE = "OvalButton";

    private static readonly Color32 NEW_BUTTON_BG_COLOR = new Color32(10, 95, 55, 255);
    /// <summary>
    /// The free layout uses the smaller scale and the no-free-swaps layout uses the larger one.
    /// </summary>
    private static readonly Vector3 SWAP_BUTTON_OLD_SCALE = new Vector3(1.109f, 1.109f, 1f);
    private static readonly Vector3 SWAP_BUTTON_NEW_SCALE = new Vector3(1.328f, 1.328f, 1f);
    
    /// <summary>
    /// Stays null until a shown event arrives whose first argument is a MultiPlayerGame.
    /// </summary>
    private MultiPlayerGame mpGame;
    
    private delegate void OnSwapButtonShown(params object[] args);
    /// <summary>
    /// Static, so one raise reaches every subscribed instance at once.
    /// </summary>
    private static OnSwapButtonShown onSwapButtonShown;

    private static Action<bool> OnToggleSwapButtonState;

    public static void RaiseOnSwapButtonShown(params object[] args)
    {
        onSwapButtonShown?.Invoke(args);
    }

    public static void RaiseOnToggleSwapButtonState(bool enableSwapButton)
    {
        OnToggleSwapButtonState?.Invoke(enableSwapButton);
    }
    
    /// <summary>
    /// Each instance adds itself to both static delegates here, and OnDestroy removes it again.
    /// </summary>
    private void Awake()
    {
        onSwapButtonShown += Init;
        OnToggleSwapButtonState += ToggleSwapButtonState;
    }

    private void Init(params object[] args)
    {
        // An inactive button ignores the event and keeps its previous layout and game; args must
        // hold at least one element because args[0] is read next.
        if (!gameObject.activeSelf)
            return;
        
        // Any other first argument is ignored.
        if (args[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)args[0];
            InitUI();
        }
    }
    
    private void InitUI()
    {
        // Both paid options start hidden; only the no-free-swaps branch shows them again.
        coinButton.SetActive(false);
        videoButton.gameObject.SetActive(false);
        
        int maxSwapsAllowed = MultiPlayerGame.MaxFreeSwapsAllowed;
        // Example: max 3 with 1 used leaves 2 and takes the free branch; with 3 used it leaves 0
        // and takes the paid branch, as does any negative result.
        int noOfSwapsleft = maxSwapsAllowed - mpGame.CurrentPlayer.NoofSwapsUsed ;

        if (noOfSwapsleft > 0 && noOfSwapsleft <= MultiPlayerGame.MaxFreeSwapsAllowed)
        {
            buttonBGradient.enabled = true;
            buttonBgImage.color = Color.white;
            buttonBgImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DISBALED_SPRITE, false);
            infoLayout.gameObject.SetActive(true);
            SetupFreeSwapButton(maxSwapsAllowed, noOfSwapsleft);
            swapButton.interactable = true;
            swapButton.transform.localScale = SWAP_BUTTON_OLD_SCALE;
            // The label x offset is 100 in the free layout and 25 in the paid layout, so each
            // branch must set it.
            swapLabelRectTransform.anchoredPosition =
                new Vector2(100,swapLabelRectTransform.anchoredPosition.y);
        }
        else
        {
            buttonBgImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(OVAL_BUTTON_SPRITE, false);
            buttonBGradient.enabled = false;
            buttonBgImage.color = NEW_BUTTON_BG_COLOR;
            infoLayout.gameObject.SetActive(false);
            swapButton.interactable = false;
            swapButton.transform.localScale = SWAP_BUTTON_NEW_SCALE;
            swapLabelRectTransform.anchoredPosition =
                new Vector2(25,swapLabelRectTransform.anchoredPosition.y);
            
            SetupCoinButton();
            SetupVideoButton();
        }
    }

    private void SetupFreeSwapButton(int maxSwapsAllowed, int noOfSwapsLeft)
    {
        // Padding, spacing and text are set on every call, not only once.
        infoLayout.padding.right = 20;
        infoLayout.spacing = 10;
        infoText.fontSize = 70;
        infoText.text = "FREE";
        // All four badge arrays are indexed up to maxSwapsAllowed, so each needs at least that
        // many entries.
        for (int index = 0; index < maxSwapsAllowed; index++)
        {
            // Badges from index noOfSwapsLeft onward are drawn disabled. Example: max 3 and 2 left
            // gives badges "1" and "2" enabled and index 2 disabled. Badges past that index are
            // drawn disabled as well.
            if (index >= noOfSwapsLeft)
            {
                freeSwapTexts[index].gameObject.SetActive(false);
                freeSwapImages[index].sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DISBALED_SPRITE, false);
                freeSwapShadows[index].enabled = true;
                freeSwapUIGradients[index].color1 = disabledColor.colorTop;
                freeSwapUIGradients[index].color2 = disabledColor.colorBottom;
            }
            else
            {
                freeSwapImages[index].gameObject.SetActive(true);
                // Badges are numbered from 1, so index 0 reads "1".
                freeSwapTexts[index].text = (index + 1).ToString();
                freeSwapTexts[index].gameObject.SetActive(true);
                freeSwapShadows[index].enabled = false;
                freeSwapUIGradients[index].color1 = enabledColor.colorTop;
                freeSwapUIGradients[index].color2 = enabledColor.colorBottom;
            }
        }
    }

    private void SetupVideoButton()
    {
        videoButton.gameObject.SetActive(true);
        
        // Video availability depends on the ad manager and the per-match and per-round caps
        // checked in CanUseW2Swap.
        bool canVideoShow = CanUseW2Swap();

        if (canVideoShow)
        {
            videoButton.interactable = true;
            videoDisabledImage.SetActive(false);
            // The round is logged as RoundNo + 1, so RoundNo 0 is logged as "1".
            Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "swap_w2e", "view", "active",
                (mpGame.RoundNo + 1).ToString(), mpGame.GetOpponentRefIdForTracking(), "", "");
        }

        else
        {
            // The unavailable state shows the overlay image and is logged as "inactive".
            videoDisabledImage.SetActive(true);
            Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "swap_w2e", "view", "inactive",
                (mpGame.RoundNo + 1).ToString(), mpGame.GetOpponentRefIdForTracking(), "", "");
        }
    }

    /// <summary>
    /// True only when a rewarded video can be shown, fewer video swaps than the cap have been used
    /// this match, and none this round. The cap comes from the runtime entry for the W2ESwap
    /// experiment, with the payer value replacing the non-payer one for payers. Example: cap 2, 1
    /// used in the match, 0 this round gives true; with 1 already used this round it gives false.
    /// </summary>
    private bool CanUseW2Swap()
    {
        bool canShowVideo = GamesAdsManager.instance.CanShowRewardedVideoAd();
        int maxRewardAdPerMatchAllowed = RuntimeWrapper.W2ESwapCapRuntime[Experiments.W2ESwap].maxCapNonPayer;
        if (Game.GameInstance.IsPayer)
            maxRewardAdPerMatchAllowed = RuntimeWrapper.W2ESwapCapRuntime[Experiments.W2ESwap].maxCapPayer;
        return (canShowVideo && mpGame.CurrentPlayer.NoOfW2ESwapsUsed < maxRewardAdPerMatchAllowed &&
                 mpGame.CurrentPlayer.NoOfW2ESwapsUsedPerRound < 1);
    }

    private void SetupCoinButton()
    {
        coinButton.SetActive(true);
        // Shows the fixed MaximumCoinsForSwap value.
        coinValueText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
    }


    public void W2SwapClicked()
    {
        // The click is logged as "active" or "inactive" before the gate below, so blocked clicks
        // are counted as well.
        string toggleState = "inactive";

        if (CanUseW2Swap())
        {
            // Video avaialbe
            toggleState = "active";
        }

        Track.TrackCounter("dialog", "", "", "w2e", "click", "w2e_swap", "", "", "");
        Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "swap_w2e", "click", toggleState,
            (mpGame.RoundNo + 1).ToString(), mpGame.GetOpponentRefIdForTracking(), "", "");

        // Conditions are checked again here, and a running action sequence also blocks the swap;
        // both cases log a failed dialog counter.
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay() || !CanUseW2Swap())
        {
            // Action sequence play no going on we will not allow any tile swap
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "w2e_swap", "", "", "");
            return;
        }

        SoundController.instance.PlayTapSound();
        // When offline, an in-game internet notification is raised and the failure is logged
        // before returning.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", "w2e_swap", "", "", "");
            return;
        }

        // true selects the video swap; CoinSwapClicked passes false.
        BaseGameboardScreen.RaiseOnSwapClicked(true);
    }

    public void CoinSwapClicked()
    {
        // Only a running action sequence blocks this path; it logs nothing and raises the swap
        // with false.
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay())
        {
            // Action sequence play no going on we will not allow any tile swap
            return;
        }

        SoundController.instance.PlayTapSound();
        BaseGameboardScreen.RaiseOnSwapClicked(false);
    }

    private void ToggleSwapButtonState(bool enable)
    {
        // With no canvas group assigned, the toggle has no effect.
        if (swapButtonCanvasGroup == null)
            return;

        if (enable)
        {
            swapButtonCanvasGroup.alpha = 1;
        }
        else
        {
            // Disabling only halves the alpha; interactability is left unchanged.
            swapButtonCanvasGroup.alpha = 0.5f;
        }
    }

    private void OnDestroy()
    {
        // Removing the handlers stops the static delegates from calling a destroyed instance.
        onSwapButtonShown -= Init;
        OnToggleSwapButtonState -= ToggleSwapButtonState;
    }
}
