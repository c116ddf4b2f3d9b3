/*
 * Renders one day card of a seven-day coin streak from a DLRHardStreakCardData and drives its
 * claim animations. Init stores the data and runs SetupUI, whose steps each read that data to set
 * the sprite, label, coin text, highlight, claimed overlay, button and day 7 effects. The three
 * Play...Animation methods build DOTween sequences and return them, so a claim flow can chain the
 * claimed overlay fade, the green tick draw and the next card's highlight. Clicks pass through
 * HardStreakCardClicked into the static OnHardStreakCardClicked event, which is shared by every
 * card instance.
 */
using System.Text;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using DG.Tweening;

public class DLRHardStreakCard : MonoBehaviour
{
    private const string DAY_TEXT = "Day";
    private const string TODAY_TEXT = "Today";
    private const string TOMORROW_TEXT = "Tomorrow";
    /// <summary>
    /// Only the card whose DayNo equals this value shows the rays and sparkle effects.
    /// </summary>
    private const int DAY_7 = 7;

    [SerializeField]
    private WELRERENImage _coinStackImage;

    [SerializeField]
    private WELRERENText _dayText;

    [SerializeField]
    private WELRERENText _coinsValueText;

    [SerializeField]
    private Outline _outline;

    [SerializeField]
    private PSTrueShadow _innerShadow;

    [SerializeField]
    private WELRERENImage _bottomImage;

    [SerializeField]
    private GameObject _claimedStateObj;

    [SerializeField]
    private GameObject _greenTickObj;

    [SerializeField]
    private Button _cardButton;

    [SerializeField]
    private WELRERENImage _bgImage;
    
    [Space]
    [Header("ANIMATION REFERENCES")]
    [SerializeField]
    private CanvasGroup _claimedStateCanvasGroup;

    [SerializeField]
    private RectTransform _greenTickObjRt;

    [SerializeField]
    private CanvasGroup _greenTickObjCanvasGroup;

    [SerializeField]
    private WELRERENImage _tickImage;

    [SerializeField]
    private Button _dlrButton;

    [SerializeField]
    private UIShiny[] _uiShinyArr;

    [SerializeField]
    private GameObject _day7RaysObj;

    [SerializeField]
    private GameObject _sparkleObj;

    [Space]
    [Header("ASSET REFERENCES")]
    [SerializeField]
    private AssetBundleReference<Sprite> _coinStackSprite;

    /// <summary>
    /// Set only by Init. Reward, DlrHardStreakCardData and every setup or animation step read it,
    /// so Init must run before any of them.
    /// </summary>
    private DLRHardStreakCardData _dlrHardStreakCardData;

    /// <summary>
    /// Green marks the active or next-day highlighted card, and deep blue marks a claimed card.
    /// Both the instant setup and the animations use these same two entries.
    /// </summary>
    private static readonly WELRERENColorInPalette BOTTOM_GREEN_COLOR =
        new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);

    private static readonly WELRERENColorInPalette BOTTOM_NORMAL_COLOR =
        new WELRERENColorInPalette(WELRERENColorType.Accent_DeepBlue, WELRERENIndexInPalette._3);

    private static readonly Color32
        BG_COLOR_ACTIVE_CARD = new Color32(0xFF, 0xF9, 0xE2, 0xFF); //#FFF9E2

    /// <summary>
    /// Static, so one subscription hears clicks from all cards, and the handler receives no
    /// reference to which card was clicked.
    /// </summary>
    public static System.Action OnHardStreakCardClicked;

    public static void RaiseOnHardStreakCardClicked()
    {
        OnHardStreakCardClicked?.Invoke();
    }

    public RectTransform GreenTickObj
    {
        get { return _greenTickObjRt; }
    }

    /// <summary>
    /// Reads straight from the data, so it needs Init to have run first.
    /// </summary>
    public int Reward
    {
        get => _dlrHardStreakCardData.CoinsValue;
    }

    public DLRHardStreakCardData DlrHardStreakCardData => _dlrHardStreakCardData;

    /// <summary>
    /// Data must be set before SetupUI runs, since every setup step reads it.
    /// </summary>
    public void Init(DLRHardStreakCardData dlrHardStreakCardData)
    {
        _dlrHardStreakCardData = dlrHardStreakCardData;
        SetupUI();
    }

    private void SetupUI()
    {
        SetupCoinStackImage();
        SetupDayText();
        SetupCoinsValueText();
        // Claimed state runs after active state and overrides outline, shadow and bottom colour
        // for a card that is both.
        CheckAndSetupActiveState();
        CheckAndSetupClaimedState();
        CheckAndEnableButton();
        CheckAndShowDay7Rays();
    }

    private void SetupCoinStackImage()
    {
        _coinStackImage.sprite = _coinStackSprite.GetAsset();
    }

    private void SetupDayText()
    {
        _dayText.text = GetDayText();
    }

    /// <summary>
    /// Active takes priority over IsNextDayCard. For example, a card with DayNo 3 that is neither
    /// active nor next reads "Day 3".
    /// </summary>
    private string GetDayText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (_dlrHardStreakCardData.Active)
        {
            stringBuilder.Append(TODAY_TEXT);
        }
        else if (_dlrHardStreakCardData.IsNextDayCard)
        {
            stringBuilder.Append(TOMORROW_TEXT);
        }
        else
        {
            stringBuilder.Append(DAY_TEXT);
            stringBuilder.Append(" ");
            stringBuilder.Append(_dlrHardStreakCardData.DayNo);
        }


        return stringBuilder.ToString();
    }

    private void SetupCoinsValueText()
    {
        _coinsValueText.text = _dlrHardStreakCardData.CoinsValue.ToString();
    }

    private void CheckAndSetupActiveState()
    {
        // A next-day card whose rays are active also gets the active look, even though its label
        // may still read "Tomorrow".
        if (_dlrHardStreakCardData.Active || _dlrHardStreakCardData.NextDayRaysActive)
        {
            _outline.enabled = true;
            _innerShadow.enabled = false;
            _bottomImage.themedColor = BOTTOM_GREEN_COLOR;
            _bottomImage.OnThemedSetup();
            _cardButton.enabled = true;
            _bgImage.color = BG_COLOR_ACTIVE_CARD;
        }
    }

    private void CheckAndSetupClaimedState()
    {
        // Alphas are set to 1 directly, so a card that is already claimed shows the end state of
        // the claim animations without playing them.
        if (_dlrHardStreakCardData.Claimed)
        {
            _outline.enabled = false;
            _innerShadow.enabled = true;
            _bottomImage.themedColor = BOTTOM_NORMAL_COLOR;
            _bottomImage.OnThemedSetup();
            _claimedStateObj.SetActive(true);
            _greenTickObj.SetActive(true);
            _claimedStateCanvasGroup.alpha = 1;
            _greenTickObjCanvasGroup.alpha = 1;
        }
    }

    private void CheckAndEnableButton()
    {
        // Only the active, unclaimed card can be clicked. For example, an active card that is
        // already claimed falls to the else branch.
        if (_dlrHardStreakCardData.Active && !_dlrHardStreakCardData.Claimed)
        {
            _dlrButton.interactable = true;
        }
        else
        {
            // Other cards disable the Button component outright instead of making it
            // non-interactable.
            _dlrButton.enabled = false;
        }
    }

    private void CheckAndShowDay7Rays()
    {
        //DayNo 7 objects will be null in HSS popup;
        if (_day7RaysObj != null && _sparkleObj != null)
            if ((_dlrHardStreakCardData.Active || _dlrHardStreakCardData.NextDayRaysActive) &&
                !_dlrHardStreakCardData.Claimed &&
                _dlrHardStreakCardData.DayNo == DAY_7)
            {
                _day7RaysObj.SetActive(true);
                _sparkleObj.SetActive(true);
            }
    }

    public void HardStreakCardClicked()
    {
        // The day 7 effects are hidden before the event is raised, so subscribers see the card
        // without them.
        if (_dlrHardStreakCardData.DayNo == DAY_7)
        {
            //DayNo 7 objects will be null in HSS popup;
            if (_day7RaysObj != null && _sparkleObj != null)
            {
                _day7RaysObj.SetActive(false);
                _sparkleObj.SetActive(false);
            }
        }

        RaiseOnHardStreakCardClicked();
    }

    public Sequence PlayClaimedStateAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // All four steps start at time 0 and last 0.166 s, so the overlay is activated just before
        // its fade begins.
        sequence.InsertCallback(0f, () => { _claimedStateObj.SetActive(true); });
        sequence.Insert(0f, _claimedStateCanvasGroup.DOFade(1f, 0.166f));
        // This fades the outline colour out but leaves the component enabled, whereas the instant
        // claimed setup disables it.
        sequence.Insert(0f, _outline.DOFade(0f, 0.166f));
        // The tween targets the palette entry's resolved colour.
        sequence.Insert(0f, _bottomImage.DOColor(BOTTOM_NORMAL_COLOR.color, 0.166f));
        return sequence;
    }

    public Sequence PlayGreenTickAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // The scale is read when the method runs, not when the sequence plays, so every step is
        // relative to it.
        Vector3 tickObjInitialScale = _greenTickObjRt.transform.localScale;
        sequence.InsertCallback(0f, () =>
        {
            // Resetting the fill makes the tick draw from empty each time. The fill runs from
            // 0.006 s to 0.086 s, the fade ends at 0.06 s and the scale ends at 0.332 s.
            _tickImage.fillAmount = 0;
            _greenTickObj.SetActive(true);
        });

        // A zero-duration scale snaps the tick to three times its size, then it shrinks to 0.8x
        // over 0.166 s and returns to 1x.
        sequence.Insert(0f, _greenTickObjRt.DOScale(tickObjInitialScale * 3, 0f));
        sequence.Insert(0, _greenTickObjCanvasGroup.DOFade(1, 0.06f));
        sequence.Insert(0, _greenTickObjRt.DOScale(tickObjInitialScale * 0.8f, 0.166f));
        sequence.Insert(0.166f, _greenTickObjRt.DOScale(tickObjInitialScale, 0.166f));
        sequence.Insert(0.006f, _tickImage.DOFillAmount(1, 0.08f));
        return sequence;
    }

    public Sequence PlayNextHardStreakCardHighlightAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // This is the animated counterpart of CheckAndSetupActiveState. Outline, bottom colour and
        // background all reach their active values over 0.15 s.
        sequence.InsertCallback(0f, () =>
        {
            _outline.enabled = true;
            // The zero-length fade sets outline alpha to 0 so the 0.15 s fade starts from
            // transparent.
            _outline.DOFade(0f, 0f);
        });
        sequence.Insert(0f, _outline.DOFade(1f, 0.15f));
        sequence.Insert(0f, _bottomImage.DOColor(BOTTOM_GREEN_COLOR.color, 0.15f));
        sequence.Insert(0f, _bgImage.DOColor(BG_COLOR_ACTIVE_CARD, 0.15f));

        // The rays and sparkle appear at 0.15 s, once the highlight tweens have finished.
        if (_dlrHardStreakCardData.DayNo == DAY_7)
        {
            // Unlike the other day 7 paths, this one does not check the objects for null.
            sequence.InsertCallback(0.15f, () =>
            {
                _sparkleObj.SetActive(true);
                _day7RaysObj.SetActive(true);
            });
        }

        return sequence;
    }

    public void PlayUIShinyAnimation()
    {
        // Each shiny effect is enabled before Play is called. An empty array does nothing.
        for (int i = 0; i < _uiShinyArr.Length; i++)
        {
            _uiShinyArr[i].enabled = true;
            _uiShinyArr[i].Play();
        }
    }
}
