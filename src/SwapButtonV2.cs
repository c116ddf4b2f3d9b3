/*
 * Sets up a swap button's look when a game is shown, driven by two static events that reach every
 * live instance. RaiseOnSwapButtonShown passes a game and an optional bool to Init, which stores
 * the game and calls InitUI. InitUI first checks the caller's flag and any active free swap event.
 * Only if neither applies does it compare used swaps with the allowed count.
 * RaiseOnToggleSwapButtonState only dims or restores the button's alpha.
 */
using Coffee.UIExtensions;
using WELREREN;
using UnityEngine;
using Variables;

/// <summary>
/// Sets up the swap button to show one of three modes: unlimited (from the flag or the free swap
/// event), free swaps left, or a paid swap at a coin cost.
/// </summary>
public class SwapButtonV2 : MonoBehaviour
{
    /// <summary>
    /// Arguments arrive as an object array so a caller can pass a game alone or a game plus a bool;
    /// Init checks the types itself.
    /// </summary>
    private delegate void OnSwapButtonShown(params object[] args);

    
    /// <summary>
    /// Set only by Init; the non-unlimited branches of InitUI read its current player's swap count,
    /// so a button needs a game from RaiseOnSwapButtonShown before those branches run.
    /// </summary>
    private MultiPlayerGame mpGame;

    [Space]
    [Header("GAMEOBJECT REFERNECES")]
    [SerializeField] private WELRERENText coinInfoText;
    [SerializeField] private GameObject[] freeSwapObjects;
    [SerializeField] private GameObject infoContainer;
    [SerializeField] private GameObject coinImage;
    [SerializeField] private CanvasGroup swapButtonCanvasGroup;
    [SerializeField] private UIGradient swapButtonGradient;
    [SerializeField] private UIGradientColor _paidSwapGradientColor;
    [SerializeField] private UIGradientColor _unlimitedSwapUIGradientColor;
    [SerializeField] private WELRERENText timerText;
    [SerializeField] private GameObject infiniteIcon;
    [SerializeField] private WELRERENText buttonText;
    [SerializeField] private RectTransform buttonTextRect;
    [SerializeField] private GameObject shine;
    
    /// <summary>
    /// These static events reach every SwapButtonV2 instance; each one subscribes in Awake and
    /// unsubscribes in OnDestroy, so destroyed buttons are not called.
    /// </summary>
    private static OnSwapButtonShown onSwapButtonShown;
    private static System.Action<bool> OnToggleSwapButtonState;

    /// <summary>
    /// Moves the label left to make room for the free swap icons or the coin price beside it; the
    /// unlimited and single free swap cases use a zero position instead.
    /// </summary>
    private static readonly Vector3 SWAP_LABEL_POSITION = new Vector3(-50f, 0f, 0f);

    private const string SWAP_TEXT = "SWAP";
    private const string FREE_SWAP_TEXT = "FREE SWAP";
    private const string TIMER_TEXT = "{min} mins left";

    /// <summary>
    /// Reaches every subscribed button at once; with no subscribers the null-conditional call does
    /// nothing.
    /// </summary>
    public static void RaiseOnSwapButtonShown(params object[] args)
    {
        onSwapButtonShown?.Invoke(args);
    }

    public static void RaiseOnToggleSwapButtonState(bool enableSwapButton)
    {
        OnToggleSwapButtonState?.Invoke(enableSwapButton);
    }
    
    /// <summary>
    /// The subscriptions stay in place after Awake, so a button that is later disabled still
    /// receives both events until it is destroyed.
    /// </summary>
    private void Awake()
    {
        onSwapButtonShown += Init;
        OnToggleSwapButtonState += ToggleSwapButtonState;
    }

    private void Init(params object[] args)
    {
        // Calls without a MultiPlayerGame as the first argument are ignored; the optional second
        // argument sets the free swap flag.
        if (args[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame) args[0];
            var isFreeSwapEnabled = false;
            if (args.Length == 2)
            {
                // The second argument must be a boxed bool for this cast to succeed.
                isFreeSwapEnabled = (bool) args[1];
            }

            InitUI(isFreeSwapEnabled);
        }
    }

    private void InitUI(bool isFreeSwapEnabled = false)
    {
        // The active event is looked up by the type's name; a null result leaves only
        // isFreeSwapEnabled to pick the unlimited mode.
        var freeSwapEvent = (FreeSwapEvent) EventsManager.Instance.GetActiveEvent(typeof(FreeSwapEvent).Name);
        
        if (isFreeSwapEnabled || (freeSwapEvent != null && freeSwapEvent.IsFreeSwapAllowed()))
        {
            swapButtonGradient.color1 = _unlimitedSwapUIGradientColor.colorTop;
            swapButtonGradient.color2 = _unlimitedSwapUIGradientColor.colorBottom;
            shine.SetActive(true);
            infoContainer.SetActive(true);
            // Hiding each icon's parent hides the whole slot, not just the icon.
            for (var i = 0; i < freeSwapObjects.Length; i++)
            {
                freeSwapObjects[i].transform.parent.gameObject.SetActive(false);
            }

            coinImage.SetActive(false);
            coinInfoText.gameObject.SetActive(false);
            
            timerText.gameObject.SetActive(true);
            // freeSwapEvent can be null here when only isFreeSwapEnabled is true; the timer counts
            // down to the event's start time plus its duration.
            TimeManager.Instance.RegisterTextComponentToBeUpdated(timerText,freeSwapEvent.EventServerData.EventStartedDateTimeStamp + freeSwapEvent.EventContextData.DurationInSecs,TimeManager.TimerFormat.MM,"",TIMER_TEXT.Replace("{min}", ""),true,true);
            infiniteIcon.SetActive(true);
            buttonText.text = SWAP_TEXT;
            buttonText.alignment = TMPro.TextAlignmentOptions.Left;
            buttonTextRect.anchoredPosition = Vector2.zero;
        }
        else
        {
            swapButtonGradient.color1 = _paidSwapGradientColor.colorTop;
            swapButtonGradient.color2 = _paidSwapGradientColor.colorBottom;
            shine.SetActive(false);
            var maxFreeSwapsAllowed = MultiPlayerGame.MaxFreeSwapsAllowed;
            // For example, with 3 allowed and 1 used, 2 remain.
            var pendingFreeSwaps = maxFreeSwapsAllowed - mpGame.CurrentPlayer.NoofSwapsUsed;
            // With exactly one allowed free swap still unused, the button shows only centred text,
            // with no icons and no price.
            if (maxFreeSwapsAllowed == 1 && pendingFreeSwaps > 0)
            {
                buttonTextRect.anchoredPosition = Vector3.zero;
                buttonText.alignment = TMPro.TextAlignmentOptions.Center;
                buttonText.text = FREE_SWAP_TEXT;
                infoContainer.SetActive(false);
                for (var i = 0; i < freeSwapObjects.Length; i++)
                {
                    freeSwapObjects[i].transform.parent.gameObject.SetActive(false);
                }
            }
            else if (maxFreeSwapsAllowed > 1 && pendingFreeSwaps > 0 && pendingFreeSwaps <= MultiPlayerGame.MaxFreeSwapsAllowed)
            {
                buttonTextRect.anchoredPosition = SWAP_LABEL_POSITION;
                buttonText.alignment = TMPro.TextAlignmentOptions.Left;
                buttonText.text = FREE_SWAP_TEXT;
                infoContainer.SetActive(false);
                for (var i = 0; i < maxFreeSwapsAllowed; i++)
                {
                    freeSwapObjects[i].transform.parent.gameObject.SetActive(true);
                    if (i >= pendingFreeSwaps)
                    {
                        freeSwapObjects[i].SetActive(false);
                    }
                    else
                    {
                        freeSwapObjects[i].SetActive(true);
                    }
                }
            }
            else
            {
                // Reached when pendingFreeSwaps is zero or less or exceeds the maximum; the button
                // then shows the paid price taken from MaximumCoinsForSwap.
                infoContainer.SetActive(true);
                for (var i = 0; i < freeSwapObjects.Length; i++)
                {
                    freeSwapObjects[i].transform.parent.gameObject.SetActive(false);
                }
                coinImage.SetActive(true);
                coinInfoText.gameObject.SetActive(true);
                coinInfoText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
                timerText.gameObject.SetActive(false);
                infiniteIcon.SetActive(false);
                buttonTextRect.anchoredPosition = SWAP_LABEL_POSITION;
                buttonText.alignment = TMPro.TextAlignmentOptions.Center;
                buttonText.text = SWAP_TEXT;
            }
        }
    }

    private void ToggleSwapButtonState(bool enable)
    {
        // Does nothing when no canvas group is assigned.
        if (swapButtonCanvasGroup == null) return;
        // A disabled button stays visible at half alpha; this only changes the look, not whether
        // it can be pressed.
        swapButtonCanvasGroup.alpha = enable ? 1f : 0.5f;
    }
    
    private void OnDestroy()
    {
        // Removing the handlers here stops the static events from holding and calling destroyed
        // instances.
        onSwapButtonShown -= Init;
        OnToggleSwapButtonState -= ToggleSwapButtonState;
    }
}
