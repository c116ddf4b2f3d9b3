using WELREREN;
using ZallaVan;
using UnityEngine;

/// <summary>
/// Base of the carousel cards. A card remembers its model and its slot in the carousel, can put
/// its background pattern in place, and switches its shadow between the centre card and the
/// cards at the sides.
/// </summary>
public abstract class CarouselCard : MonoBehaviour
{
    public enum ShadowPropertiesType
    {
        CENTER,
        TERMINAL
    }

    [Space, Header("CAROUSEL CARD REFERENCES")]
    [SerializeField] private WELRERENImage _patternImage;
    [SerializeField] private SpriteBundleReference _patternSpriteReference;
    [SerializeField] private PSTrueShadow _cardShadow;
    [SerializeField] private WELRERENTheme.BlurryShadowLevels _centerShadowLevel;
    [SerializeField] private WELRERENTheme.BlurryShadowLevels _terminalShadowLevel;

    protected int _panelIndex;

    public abstract CarouselCardDataModel CarouselCardDataModel { get; set; }

    protected void SetupPatternSprite()
    {
        if (_patternImage != null && _patternSpriteReference != null)
        {
            Sprite pattern = _patternSpriteReference.GetAsset();
            if (pattern != null)
            {
                _patternImage.sprite = pattern;
            }
        }
    }

    public void SetupShadowProperties(ShadowPropertiesType shadowPropertiesType)
    {
        if (_cardShadow == null)
        {
            return;
        }
        _cardShadow.ShadowType = WELRERENTheme.WELRERENShadowType.Blurr;
        _cardShadow.BlurryShadowLevel = shadowPropertiesType == ShadowPropertiesType.CENTER ? _centerShadowLevel : _terminalShadowLevel;
        _cardShadow.OnThemedSetup();
    }
}
