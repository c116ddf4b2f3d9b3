/*
 * Shows one checkpoint gift box as opened or closed by swapping its sprite and resizing its
 * RectTransform. It also exposes that RectTransform so other code can find where the box sits.
 * Both sprites load lazily on first use and are cached per instance.
 */
using UnityEngine;
using WELREREN;

public class DailyLoginSoftStreakGiftBox : MonoBehaviour
{
    [SerializeField] private WELRERENImage giftBoxState = null;
    [SerializeField] private RectTransform giftBoxRT = null;

    private readonly Vector3 GIFT_BOX_OPEN_SCALE = new Vector3(1.7f, 1.7f, 1f);
    private readonly Vector2 GIFT_BOX_OPEN_ANCHORED_POSITION = new Vector2(22f, 68);

    private Sprite _mysteryBoxOpened = null;
    private Sprite _mysteryBoxClosed = null;
    private const string ORANGE_MYSTERYBOX_OPENED_SPRITE_NAME = "OrangeMysteryBoxOpened";
    private const string ORANGE_MYSTERYBOX_SPRITE_NAME = "OrangeMysteryBox";

    private Sprite MysteryBoxOpenedSprite
    {
        get
        {
            if (_mysteryBoxOpened == null)
            {
                _mysteryBoxOpened = WordOnAssetLoader.LoadAsset(_mysteryBoxOpened, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, ORANGE_MYSTERYBOX_OPENED_SPRITE_NAME, "dlrbundle") as Sprite;
            }
            return _mysteryBoxOpened;
        }
    }

    private Sprite MysteryBoxClosedSprite
    {
        get
        {
            if (_mysteryBoxClosed == null)
            {
                // The closed sprite comes from the current atlas, unlike the opened one, which is
                // loaded from a named bundle.
                _mysteryBoxClosed = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(ORANGE_MYSTERYBOX_SPRITE_NAME);
            }
            return _mysteryBoxClosed;
        }
    }

    public RectTransform GiftBoxRT
    {
        get => giftBoxRT;
    }

    /// <summary>
    /// Opening scales the box to 1.7 and moves it to (22, 68). Closing only resets the scale to
    /// one, so the anchored position keeps its last value.
    /// </summary>
    public void SetGiftBoxState(bool isOpen = false)
    {
        if (isOpen)
        {
            giftBoxState.sprite = MysteryBoxOpenedSprite;
            giftBoxRT.localScale = GIFT_BOX_OPEN_SCALE;
            giftBoxRT.anchoredPosition = GIFT_BOX_OPEN_ANCHORED_POSITION;
        }
        else
        {
            giftBoxState.sprite = MysteryBoxClosedSprite;
            giftBoxRT.localScale = Vector3.one;
        }
    }
}
