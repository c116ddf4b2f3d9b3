/*
 * Sets up one card in a daily-login streak row and plays its animations. Init stores the card's
 * data object, and InitHardStreakCardUI turns its flags and values into text, sprites, colours and
 * visible parts. Sprites are loaded from asset bundles on first use and cached in private fields.
 * The coroutines are started by outside code. PlayHighlightPanelAnimation changes the shared data
 * object to the claimed state and then runs InitHardStreakCardUI again, so the card's final look
 * comes from the same code path as its first setup. A click on the card only raises a static event
 * on DailyLoginPopup.
 */
using System.Collections;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Flags are not exclusive, and InitHardStreakCardUI applies them in a fixed order. An empty coins
/// string, or an index below 0 or above 6, leaves the current text or sprite as it is.
/// </summary>
public class DailyLoginHardStreakCardData
{
    /* This class holds data for daily login hard streak cards */
    public int coinStackSpriteIndex = -1;
    public string coins = "";
    public bool claimed = false;
    public bool active = false;
    public bool isNextDayCard = false;
    public bool nextDayRaysActive = false;
}

public class DailyLoginHardStreakCard : MonoBehaviour
{
    /* This class represents a daily login hard streak card */
    [SerializeField] private WELRERENText dayText;
    [SerializeField] private WELRERENText coinValue;
    [SerializeField] private WELRERENImage coinStackImage;
    [SerializeField] private WELRERENImage rays;
    [SerializeField] private WELRERENImage headerColor;
    [SerializeField] private WELRERENImage contentColor;
    [SerializeField] private WELRERENImage footerColor;
    [SerializeField] private WELRERENImage highlightPanel;
    [SerializeField] private UIShadow footer, header;
    [SerializeField] private Button cardButton;
    [SerializeField] private UIShiny _shiny;
    [SerializeField] private WELRERENImage tickimage;
    [SerializeField] private RectTransform tickImageCircle, panelRT;
    [SerializeField] private CanvasGroup highlightPanelCG;
    [SerializeField] private WELRERENImage bgImage, circularShine;
    [SerializeField] private RectTransform circularShineRT;
    [SerializeField] private WELRERENImage daySevenFooter;
    [SerializeField] private WELRERENImage daySevenBg;

    [SerializeField] private Color32 ACTIVE_CARD_HEADER_COLOR;
    [SerializeField] private Color32 ACTIVE_CARD_BODY_COLOR;
    [SerializeField] private Color32 ACTIVE_CARD_FOOTER_COLOR;

    [SerializeField] private Color32 INACTIVE_CARD_HEADER_COLOR;
    [SerializeField] private Color32 INACTIVE_CARD_FOOTER_COLOR;
    [SerializeField] private Color32 INACTIVE_CARD_COINS_TEXT_COLOR;

    private readonly Vector3 TICK_IMAGE_INITIAL_SCALE = new Vector3(2, 2);
    private readonly Vector3 HIGHLIGHT_PANEL_SCALE_DOWN = new Vector3(0.8f, 0.8f);
    
    private Sprite coinStackSprite;
    private string coinStackSpriteName;
    private DailyLoginHardStreakCardData dlrHardStreakCardData;
    #region Constants and Properties

    private const string COMMON_BUNDLE_NAME = "common";
    private const string DLR_BUNDLE_NAME = "dlrbundle";
    private const string COIN_STACK_SPRITE_NAME = "coin_stack_%INDEX%";
    private const int COIN_STACK_SPRITE_MAX_INDEX = 6;
    public Transform CoinTransform => coinStackImage.gameObject.transform;
    /// <summary>
    /// The sprite is loaded only the first time it is read, using whatever coinStackSpriteName
    /// holds at that moment. After that the cached sprite is returned, even if the name is set
    /// again later.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, coinStackSpriteName, COMMON_BUNDLE_NAME);
            }
            return coinStackSprite;
        }
    }

    private Sprite _daySevenFooter;
    /// <summary>
    /// Loaded from the DLR bundle on first access and cached. DaySevenBg below works the same way.
    /// </summary>
    private Sprite DaySevenFooter
    {
        get
        {
            if(_daySevenFooter == null)
            {
                _daySevenFooter = (Sprite)WordOnAssetLoader.LoadAsset(_daySevenFooter, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "BottomRoundedTopCurve", DLR_BUNDLE_NAME);
            }
            return _daySevenFooter;
        }
    }

    private Sprite _daySevenBg;
    private Sprite DaySevenBg
    {
        get
        {
            if(_daySevenBg == null)
            {
                _daySevenBg = (Sprite)WordOnAssetLoader.LoadAsset(_daySevenBg, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "DesignBgDlr", DLR_BUNDLE_NAME);
            }
            return _daySevenBg;
        }
    }

    private const float TICK_IMAGE_FINAL_SCALE = 0.8f;
    private const float TICK_IMAGE_FILL_SCALE_DURATION = 0.3f;
    private const float TICK_IMAGE_SCALE_UP_DURATION = 0.2f;
    private const float HIGHLIGHT_PANEL_SCALE_DURATION = 0.5f;
    private const float HIGHLIGHT_PANEL_SCALE = 1;
    private const float SHINE_EFFECT_DURATION = 1; 
    #endregion

    /// <summary>
    /// The card keeps a reference to dlrCardData rather than a copy, so later changes made by
    /// PlayHighlightPanelAnimation are visible to the caller.
    /// </summary>
    public void Init(DailyLoginHardStreakCardData dlrCardData)
    {
        dlrHardStreakCardData = dlrCardData;
        InitHardStreakCardUI();
        // Either image field may be left unassigned. The bundle sprite is loaded only when an
        // image exists to receive it.
        if (daySevenBg != null)
        {
            daySevenBg.sprite = DaySevenBg;
        }
        if(daySevenFooter != null)
        {
            daySevenFooter.sprite = DaySevenFooter;
        }
    }

    /// <summary>
    /// The branches run in sequence and later ones overwrite earlier ones. Claimed hides the rays
    /// and greys the colours set by the active branch. A next-day card shows TOMORROW over TODAY.
    /// nextDayRaysActive can turn the rays back on after claimed turned them off.
    /// </summary>
    private void InitHardStreakCardUI()
    {
        if (!string.IsNullOrEmpty(dlrHardStreakCardData.coins))
        {
            coinValue.text = dlrHardStreakCardData.coins;
        }
        // Indices 0 to 5 map to sprite numbers one higher. For example, index 2 builds
        // "coin_stack_3".
        if (dlrHardStreakCardData.coinStackSpriteIndex >= 0 && dlrHardStreakCardData.coinStackSpriteIndex < COIN_STACK_SPRITE_MAX_INDEX)
        {
            coinStackSpriteName = COIN_STACK_SPRITE_NAME.Replace("%INDEX%", (dlrHardStreakCardData.coinStackSpriteIndex + 1).ToString());
            coinStackImage.sprite = CoinStackSprite;
        }
        else if (dlrHardStreakCardData.coinStackSpriteIndex == COIN_STACK_SPRITE_MAX_INDEX)
        {
            coinStackSpriteName = COIN_STACK_SPRITE_NAME.Replace("%INDEX%", dlrHardStreakCardData.coinStackSpriteIndex.ToString());
            coinStackImage.sprite = CoinStackSprite;
        }
        if (dlrHardStreakCardData.active)
        {
            rays.gameObject.SetActive(true);
            headerColor.color = ACTIVE_CARD_HEADER_COLOR;
            contentColor.color = ACTIVE_CARD_BODY_COLOR;
            footerColor.color = ACTIVE_CARD_FOOTER_COLOR;
            cardButton.enabled = true;
            dayText.text = "TODAY";
            _shiny.enabled = true;
            // The background image is hidden only if it exists and is currently active.
            if (bgImage != null && bgImage.IsActive())
            {
                bgImage.gameObject.SetActive(false);
            }
            
        }
        if (dlrHardStreakCardData.claimed)
        {
            highlightPanel.gameObject.SetActive(true);
            rays.gameObject.SetActive(false);
            footer.enabled = false;
            header.enabled = true;
            headerColor.color = INACTIVE_CARD_HEADER_COLOR;
            contentColor.color = INACTIVE_CARD_HEADER_COLOR;
            footerColor.color = INACTIVE_CARD_HEADER_COLOR;
            coinValue.color = INACTIVE_CARD_COINS_TEXT_COLOR;
        }
        if (dlrHardStreakCardData.isNextDayCard)
        {
            dayText.text = "TOMORROW";
        }
        if(dlrHardStreakCardData.nextDayRaysActive){
            rays.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Handles the click on the card's button. That button is enabled only by the active branch of
    /// InitHardStreakCardUI.
    /// </summary>
    public void GrantCoinsButtonClicked()
    {
        DailyLoginPopup.RaiseOnHardStreakCardClicked();
    }

    /// <summary>
    /// The panel snaps to 0.8 scale and grows back to 1 over 0.3 seconds. The shine then sweeps
    /// effectFactor from 0 to 1 over 1 second. The coroutine ends right after starting the shine,
    /// without waiting for it to finish.
    /// </summary>
    public IEnumerator PlayActiveCardScaleAndShineAnimation()
    {
        panelRT.localScale = HIGHLIGHT_PANEL_SCALE_DOWN;
        panelRT.DOScale(HIGHLIGHT_PANEL_SCALE, TICK_IMAGE_FILL_SCALE_DURATION);
        yield return new WaitForSeconds(TICK_IMAGE_FILL_SCALE_DURATION);
        DOTween.To((x) => _shiny.effectFactor = x, 0, SHINE_EFFECT_DURATION, SHINE_EFFECT_DURATION);
        SoundController.instance.PlayDictionaryTapSound();
    }

    /// <summary>
    /// The tick circle starts at scale 2 with an empty fill. Over 0.3 seconds the panel fades in
    /// and the tick fills. The card then switches to the claimed look, the circle shrinks to 0.8
    /// over 0.3 seconds, and it finally eases to 1 over 0.2 seconds without being awaited.
    /// </summary>
    public IEnumerator PlayHighlightPanelAnimation()
    {
        SoundController.instance.PlayDLRClaimedTickSound();
        tickImageCircle.localScale = TICK_IMAGE_INITIAL_SCALE;
        tickimage.fillAmount = 0;
        highlightPanel.gameObject.SetActive(true);
        highlightPanelCG.enabled = true;
        highlightPanelCG.DOFade(1, TICK_IMAGE_FILL_SCALE_DURATION);
        tickimage.DOFillAmount(1, TICK_IMAGE_FILL_SCALE_DURATION);
        yield return new WaitForSeconds(TICK_IMAGE_FILL_SCALE_DURATION);
        // Setting index -1 and an empty coins string makes the rerun skip the coin text and
        // sprite. Only the claimed visuals are applied.
        dlrHardStreakCardData.coinStackSpriteIndex = -1;
        dlrHardStreakCardData.coins = "";
        dlrHardStreakCardData.claimed = true;
        InitHardStreakCardUI();
        panelRT.DOScale(HIGHLIGHT_PANEL_SCALE, HIGHLIGHT_PANEL_SCALE_DURATION);
        tickImageCircle.DOScale(TICK_IMAGE_FINAL_SCALE, TICK_IMAGE_FILL_SCALE_DURATION);
        yield return new WaitForSeconds(TICK_IMAGE_FILL_SCALE_DURATION);
        tickImageCircle.DOScale(1, TICK_IMAGE_SCALE_UP_DURATION);
    }

    /// <summary>
    /// The circular shine grows to 3x over 0.3 seconds while the panel pops to 1.05 and returns to
    /// 1 in 0.2-second steps. The shine fade starts at 0.2 seconds, so it overlaps the end of its
    /// growth.
    /// </summary>
    public IEnumerator PlayNextPanelScaleAnimation()
    {
        circularShineRT.DOScale(3, TICK_IMAGE_FILL_SCALE_DURATION);
        panelRT.DOScale(1.05f, TICK_IMAGE_SCALE_UP_DURATION);
        yield return new WaitForSeconds(TICK_IMAGE_SCALE_UP_DURATION);
        panelRT.DOScale(1, TICK_IMAGE_SCALE_UP_DURATION);
        circularShine.DOFade(0, TICK_IMAGE_SCALE_UP_DURATION);
    }
}
