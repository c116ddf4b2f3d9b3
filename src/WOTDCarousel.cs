/*
 * Fills the word-of-the-day card with a lazily loaded background and owl sprite, the word as
 * letter tiles, and the first example's definition in quotes. Its show-more button tracks the
 * click and opens WOTDPopup.
 */
using WELREREN;
using UnityEngine;

public class WOTDCarousel : MonoBehaviour
{
    private const string BG_SPRITE_ASSET_NAME = "wotdCarouselBg";
    private const string OWL_SPRITE_ASSET_NAME = "owl_3";
    private Sprite _bgSprite;
    private Sprite _owlSprite;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WOTDWordHolder wordHolder;

    [SerializeField]
    private WELRERENText meaning;

    [SerializeField]
    private WELRERENImage bg;

    [SerializeField]
    private WELRERENImage owlImage;

    /// <summary>
    /// Loads the sprite from the "artbundle" bundle on first read and caches it. A null result
    /// leaves the field empty, so the next read tries again.
    /// </summary>
    private Sprite BGSprite
    {
        get
        {
            if (_bgSprite == null)
            {
                _bgSprite = (Sprite) WordOnAssetLoader.LoadAsset(_bgSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, BG_SPRITE_ASSET_NAME, "artbundle", false);
            }

            return _bgSprite;
        }
    }

    /// <summary>
    /// Same lazy caching as BGSprite, but loads from the "common" bundle.
    /// </summary>
    private Sprite OwlSprite
    {
        get
        {
            if (_owlSprite == null)
            {
                _owlSprite = (Sprite) WordOnAssetLoader.LoadAsset(_owlSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OWL_SPRITE_ASSET_NAME,
                    "common", false);
            }

            return _owlSprite;
        }
    }

    public void Init()
    {
        bg.sprite = BGSprite;
        owlImage.sprite = OwlSprite;

        // Word and definition are filled only when the manager and its word exist and the word
        // string is not empty. Otherwise, and when there are no examples, the meaning text keeps
        // what it held. A definition of abc is shown as "abc", quotes included.
        if (WotdDataManager.instance != null && WotdDataManager.instance.WOTD != null && !string.IsNullOrEmpty(WotdDataManager.instance.WOTD.Word))
        {
            DictionaryWord wotd = WotdDataManager.instance.WOTD;
            wordHolder.Init(wotd);
            if (wotd.Examples != null && wotd.Examples.Length != 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("\"");
                sb.Append(wotd.Examples[0].Defintion);
                sb.Append("\"");
                meaning.text = sb.ToString();
            }
        }
    }

    public void ShowMoreClicked()
    {
        Track.TrackCounter("main", "footer", "game", "wotd", "");
        PSScreenManager.ShowPopup<WOTDPopup>();
    }
}
