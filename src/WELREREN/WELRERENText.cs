/*
 * TextMeshPro UI text that applies a theme's font, color, size and spacing for its text type and
 * style. It registers in Awake when useTheme is set, and OnThemedSetup does the work.
 * ExecuteInEditMode makes Awake, and therefore registration, run in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace WELREREN
{
    [ExecuteInEditMode]
    public class WELRERENText : TextMeshProUGUI, IPSUIThemedElement
    {
        public bool useTheme = false;
        [SerializeField]
        public WELRERENColorInPalette themedColor;
        public WELRERENTextType textType;
        public WELRERENTextStyle textStyle;
        public bool adjustFontSizeToGameObjectScale;
        public bool overrideFontSize;

        protected override void Awake()
        {
            base.Awake();
            if (useTheme)
            {
                WELRERENThemeEngine.AddElementToThemeEngine(this);
            }
        }

        public void OnThemedSetup()
        {
            if (useTheme)
            {
                // A null font asset keeps the current font, but color and metrics are still
                // applied.
                TMP_FontAsset welreRenFont = WELRERENThemeEngine.GetFontAssetForTextType(textType, textStyle);
                if (welreRenFont != null)
                {
                    font = welreRenFont;
                }
                color = themedColor.color;

                // Metrics are keyed by text type only; the style affects just the font asset.
                WELRERENFontObj themeValues = WELRERENThemeEngine.currentTheme.WELRERENFontObjDictionary[textType];

                // overrideFontSize keeps a hand-set size while character spacing and line height
                // are still themed.
                if (!overrideFontSize)
                {
                    if (adjustFontSizeToGameObjectScale)
                    {
                        Vector3 lossyScale = transform.lossyScale;
                        Vector3 largestCanvasOffSet = Vector3.one;
                        if (canvas != null)
                        {
                            largestCanvasOffSet = canvas.transform.lossyScale;
                        }
                        float averageScale = (lossyScale.x + lossyScale.y) / 2;
                        float canvasAverageScale = (largestCanvasOffSet.x + largestCanvasOffSet.y) / 2;

                        // Divides out the object's own average x/y scale and multiplies back the
                        // canvas scale: font size 20 on an object at 0.25 under a canvas at 0.5
                        // gives 20 × 4 × 0.5 = 40. An average scale of 0 gives an infinite size.
                        fontSize = themeValues.fontSize *
                                   (1 / averageScale) * canvasAverageScale;

                    }
                    else
                    {
                        fontSize = themeValues.fontSize;
                    }
                }

                characterSpacing = themeValues.characterSpacing;
                lineSpacing = themeValues.lineHeight;
            }
        }

        protected override void OnDestroy()
        {
            WELRERENThemeEngine.RemoveElementFromThemeEngine(this);
            base.OnDestroy();
        }

        protected void LateUpdate()
        {
            
        }
    }
}
