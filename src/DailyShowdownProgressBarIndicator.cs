/*
 * Renders one level indicator of the daily showdown progress bar. A completed level shows a tick
 * and a green themed gradient and drop shadow. A pending level shows its number with fixed RGB
 * colours and a fixed shadow offset.
 */
using UnityEngine;
using WELREREN;
using UnityEngine.UI;

public class DailyShowdownProgressBarIndicator : MonoBehaviour
{
    #region Private Fields
    private const float TICK_IMAGE_FILL_TIME = 0.2f;
    private const float ANIM_CIRCLE_SCALE = 1.5f;
    private const float ANIM_CIRCLE_SCALE_FADE_OUT_TIME = 0.2f;

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _levelNoText;
    [SerializeField]
    private GameObject _tickImage;
    [SerializeField]
    private WELRERENGradient _welreRenGradient;
    [SerializeField]
    private PSTrueShadow _dropShadow;

    private readonly Color32 INACTIVE_INDICATOR_COLOR1 = new Color32(255, 255, 255, 255);
    private readonly Color32 INACTIVE_INDICATOR_COLOR2 = new Color32(174, 177, 234, 255);
    private readonly Color32 INACTIVE_INDICATOR_DROP_SHADOW_COLOR = new Color32(132, 136, 234, 255);

    #endregion
    #region Public Methods
    /// <summary>
    /// The tick and the level number text are always shown in opposite states.
    /// </summary>
    public void Init(int levelNo, bool levelCompleted = false)
    {
        _tickImage.SetActive(levelCompleted);
        _levelNoText.text = levelNo.ToString();
        _levelNoText.gameObject.SetActive(!levelCompleted);

        if(levelCompleted == true)
        {
            // In the completed branch the shadow only gets a new ThemedColor; its UseThemes flag
            // is left as it already is.
            _welreRenGradient.useTheme = true;
            _welreRenGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
            _welreRenGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
            _dropShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);
            _welreRenGradient.OnThemedSetup();
        }
        else
        {
            _welreRenGradient.useTheme = false;
            _welreRenGradient.color1 = INACTIVE_INDICATOR_COLOR1;
            _welreRenGradient.color2 = INACTIVE_INDICATOR_COLOR2;
            _dropShadow.UseThemes = false;
            _dropShadow.Color = INACTIVE_INDICATOR_DROP_SHADOW_COLOR;
            // The angle and distance are set only for pending levels. An indicator re-initialised
            // as completed keeps whatever offset it already had.
            _dropShadow.OffsetAngle = 90;
            _dropShadow.OffsetDistance = 10;
        }

        // Both components are re-applied after either branch, so the new colour settings take
        // effect.
        _welreRenGradient.OnThemedSetup();
        _dropShadow.OnThemedSetup();
    }
    #endregion
}
