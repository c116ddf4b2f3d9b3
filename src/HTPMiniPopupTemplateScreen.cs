/*
 * Holds a serialized mini popup template struct, exposes it read-only, and lets callers replace
 * the sprite on its gameboard image.
 */
using LormerenExtensions;
using UnityEngine;

public class HTPMiniPopupTemplateScreen : MonoBehaviour
{
    [Space]
    [Header("MINI POPUP SCREEN TEMPLATE")]
    [SerializeField] private HTPMiniPopupTemplateStruct _htpMiniPopupTemplateStruct;
    [SerializeField] private WELREREN.WELRERENImage _gameboardImage;

    public HTPMiniPopupTemplateStruct HtpMiniPopupTemplateStruct => _htpMiniPopupTemplateStruct;

    public void SetGameboardImage(Sprite gbSprite)
    {
        _gameboardImage.sprite = gbSprite;
    }
}
