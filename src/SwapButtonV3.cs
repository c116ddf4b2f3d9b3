/*
 * Configures the swap button when its static show event is raised with a MultiPlayerGame as the
 * first argument. Every live instance receives each raise, but inactive ones skip it. The button
 * shows either numbered free-swap slots or the coin cost of a paid swap. A second static event
 * dims or restores the button. Both handlers are added in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using static MultiPlayerGame;
using WELREREN;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwapButtonV3 : MonoBehaviour
{
    private delegate void OnSwapButtonShown(params object[] args);

    [Space]
    [Header("GAMEOBJECT REFERNECES")]
    [SerializeField] private WELRERENText infoText;
    [SerializeField] private WELRERENImage[] freeSwapImages;
    [SerializeField] private WELRERENText[] freeSwapTexts;
    [SerializeField] private GameObject coinImage;
    [SerializeField] private HorizontalLayoutGroup infoLayout;
    [SerializeField] private CanvasGroup swapButtonCanvasGroup;
    [SerializeField] private RectTransform _swapTextRectTransform;
    [SerializeField] private GameObject _freeSwapContainer;

    private const float FREE_SWAP_TEXT_LEFT_OFFSET = 39.769f;
    private const float PAID_SWAP_TEXT_LEFT_OFFSET = 57.341f;
    private MultiPlayerGame mpGame;

    static OnSwapButtonShown onSwapButtonShown;
    private static Action<bool> OnToggleSwapButtonState;

    public static void RaiseOnSwapButtonShown(params object[] args)
    {
        onSwapButtonShown?.Invoke(args);
    }

    public static void RaiseOnToggleSwapButtonState(bool enableSwapButton)
    {
        OnToggleSwapButtonState?.Invoke(enableSwapButton);
    }

    void Awake()
    {
        onSwapButtonShown += Init;
        OnToggleSwapButtonState += ToggleSwapButtonState;
    }

    void Init(params object[] args)
    {
        // An inactive button skips the update and keeps any game it stored earlier.
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
            return;
        // Callers must pass at least one argument. If the first one is not a MultiPlayerGame,
        // nothing happens.
        if (args[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)args[0];
            InitSwapUi();
        }
    }

    private void InitSwapUi()
    {
        int maxFreeSwapsAllowed = MultiPlayerGame.MaxFreeSwapsAllowed;
        // Example: with a maximum of 3 and 1 used, 2 swaps are free. With 3 used the count is 0
        // and the paid layout is shown. A negative used count pushes the count above the maximum,
        // which also selects the paid layout.
        int freeSwapCount = maxFreeSwapsAllowed - mpGame.CurrentPlayer.NoofSwapsUsed;
        if (freeSwapCount <= 0 || freeSwapCount > maxFreeSwapsAllowed)
        {
            for (int i = 0; i < freeSwapImages.Length; i++)
            {
                freeSwapImages[i].gameObject.SetActive(false);
            }
            infoText.margin = new Vector4(0, 0, 0, 0);
            _freeSwapContainer.SetActive(false);
            infoLayout.padding.right = 0;
            infoLayout.padding.left = 38;
            infoLayout.spacing = -8.22f;
            coinImage.SetActive(true);
            infoText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
            _swapTextRectTransform.anchoredPosition = new Vector2(PAID_SWAP_TEXT_LEFT_OFFSET, _swapTextRectTransform.anchoredPosition.y);
        }
        else
        {
            coinImage.SetActive(false);
            infoLayout.padding.right = 26;
            infoLayout.padding.left = 26;
            infoLayout.spacing = -0.547f;
            infoText.text = "FREE";
            infoText.margin = new Vector4(0, 0, 11f, 0);
            _swapTextRectTransform.anchoredPosition = new Vector2(FREE_SWAP_TEXT_LEFT_OFFSET, _swapTextRectTransform.anchoredPosition.y);
            _freeSwapContainer.SetActive(true);
            // Walks maxFreeSwapsAllowed slots, so both arrays need at least that many entries.
            // With a maximum of 3 and 2 free, slots 0 and 1 show "1" and "2" and slot 2 is dimmed.
            for (int i = 0; i < maxFreeSwapsAllowed; i++)
            {
                // Every slot past the remaining free swaps is dimmed with no number.
                if (i >= freeSwapCount)
                {
                    freeSwapTexts[i].gameObject.SetActive(false);
                    freeSwapImages[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._11, 20);
                    freeSwapImages[i].OnThemedSetup();
                    continue;
                }

                freeSwapImages[i].gameObject.SetActive(true);
                freeSwapTexts[i].text = (i + 1).ToString();
                freeSwapTexts[i].gameObject.SetActive(true);
                freeSwapImages[i].themedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);
                freeSwapImages[i].OnThemedSetup();
            }
        }
    }

    private void ToggleSwapButtonState(bool enable)
    {
        // A button with no canvas group ignores the toggle.
        if (swapButtonCanvasGroup == null)
        {
            return;
        }

        if(enable)
        {
            swapButtonCanvasGroup.alpha = 1;
        }
        else
        {
            // Only the alpha changes, to half opacity; nothing here blocks input.
            swapButtonCanvasGroup.alpha = .5f;
        }
    }

    void OnDestroy()
    {
        onSwapButtonShown -= Init;
        OnToggleSwapButtonState -= ToggleSwapButtonState;
    }
}
