/*
 * Labels the swap button with either the remaining free swaps, shown as numbered pips, or the coin
 * cost once none are left. Two static events drive every subscribed instance. Raising "shown" with
 * a MultiPlayerGame redraws each active button, and the toggle sets each button's alpha to full or
 * half. Instances subscribe in Awake and unsubscribe in OnDestroy so the static delegates don't
 * keep destroyed buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WELREREN;
using TMPro;
using WellaLor;

public class SwapButton : MonoBehaviour
{
    private const string DISBALED_SPRITE = "OvalButtonWithShadow";

    [Space]
    [Header("GAMEOBJECT REFERNECES")]
    [SerializeField]
    private WELRERENText infoText;
    [SerializeField]
    private WELRERENImage[] freeSwapImages;
    [SerializeField]
    private WELRERENText[] freeSwapTexts;
    [SerializeField]
    private WELRERENGradient[] freeSwapUIGradients;
        
    [SerializeField]
    private GameObject coinImage;
    [SerializeField]
    private UIGradientColor enabledColor, disabledColor;
    [SerializeField]
    private Shadow[] freeSwapShadows;
    [SerializeField]
    private HorizontalLayoutGroup infoLayout;
    [SerializeField]
    private CanvasGroup swapButtonCanvasGroup;

    private MultiPlayerGame mpGame;

    delegate void OnSwapButtonShown(params object[] args);
    static OnSwapButtonShown onSwapButtonShown;

    static System.Action<bool> OnToggleSwapButtonState;

    /// <summary>
    /// Passes the arguments to every subscribed instance. Nothing happens if no instance is
    /// subscribed.
    /// </summary>
    public static void RaiseOnSwapButtonShown(params object[] args)
    {
        if (onSwapButtonShown != null)
        {
            onSwapButtonShown(args);
        }
    }

    public static void RaiseOnToggleSwapButtonState(bool enableSwapButton)
    {
        if(OnToggleSwapButtonState != null)
        {
            OnToggleSwapButtonState(enableSwapButton);
        }
    }
    void Awake()
    {
        onSwapButtonShown += Init;
        OnToggleSwapButtonState += ToggleSwapButtonState;
    }

    /// <summary>
    /// An inactive button ignores the event and keeps its old display until the event is raised
    /// again while it is active. A first argument that isn't a MultiPlayerGame is also ignored.
    /// </summary>
    private void Init(params object[] args)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (args[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)args[0];
            InitUI();
        }
    }

    void InitUI()
    {
        int maxSwaps = MultiPlayerGame.MaxFreeSwapsAllowed;
        // For example, with a maximum of 3 and 1 swap used, 2 remain and the free branch runs. If
        // used is at or above the maximum, the result is zero or less and the coin branch runs
        // instead.
        int swapsRemaining = maxSwaps - mpGame.CurrentPlayer.NoofSwapsUsed;
        if (swapsRemaining > 0 && swapsRemaining <= MultiPlayerGame.MaxFreeSwapsAllowed)
        {
            // The free layout uses wider padding and spacing and a smaller font so "FREE" fits
            // next to the pips.
            infoLayout.padding.right = 20;
            infoLayout.spacing = 10;
            infoText.fontSize = 70;
            coinImage.SetActive(false);
            infoText.text = "FREE";
            // The freeSwap arrays must have at least as many entries as the maximum number of free
            // swaps. Pips from index swapsRemaining up are drawn as used. For example, with a
            // maximum of 3 and 2 left, index 2 is greyed out and indexes 0 and 1 show 1 and 2.
            for (int i = 0; i < maxSwaps; i++)
            {
                if (i >= swapsRemaining)
                {
                    freeSwapTexts[i].gameObject.SetActive(false);
                    freeSwapImages[i].sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DISBALED_SPRITE, false);
                    freeSwapShadows[i].enabled = true;
                    freeSwapUIGradients[i].color1 = disabledColor.colorTop;
                    freeSwapUIGradients[i].color2 = disabledColor.colorBottom;
                    continue;
                }
                // The image is activated here because the coin branch hides every pip image.
                freeSwapImages[i].gameObject.SetActive(true);
                freeSwapTexts[i].text = (i + 1).ToString();
                freeSwapTexts[i].gameObject.SetActive(true);
                freeSwapShadows[i].enabled = false;
                freeSwapUIGradients[i].color1 = enabledColor.colorTop;
                freeSwapUIGradients[i].color2 = enabledColor.colorBottom;
            }
        }
        else
        {
            // Negative padding and spacing pull the coin icon and the number together, and the
            // font is enlarged for the cost.
            infoLayout.padding.right = -5;
            infoLayout.spacing = -10;
            infoText.fontSize = 90;
            // Deactivate free swap images
            for (int i = 0; i < freeSwapImages.Length; i++)
                freeSwapImages[i].gameObject.SetActive(false);

            coinImage.SetActive(true);
            // Shows the coin price that applies once free swaps run out.
            infoText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
        }
    }

    /// <summary>
    /// A missing canvas group is ignored. Only alpha changes, so a dimmed button still takes input.
    /// </summary>
    void ToggleSwapButtonState(bool enable)
    {
        if (swapButtonCanvasGroup == null)
        {
            return;
        }
        if (enable)
        {
            swapButtonCanvasGroup.alpha = 1;
        }
        else
        {
            swapButtonCanvasGroup.alpha = 0.5f;
        }
    }

    void OnDestroy()
    {
        onSwapButtonShown -= Init;
        OnToggleSwapButtonState -= ToggleSwapButtonState;
    }
}
