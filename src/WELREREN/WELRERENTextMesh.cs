/*
 * World-space TextMeshPro counterpart of the themed UI text. It always uses the font for the
 * Default style and takes its color from a named text-color slot in the current theme rather than
 * from a palette entry. It scales font size only by its own transform, with no canvas factor. As
 * with the other themed elements, registration happens in Awake only when useTheme is set, and
 * removal in OnDestroy is unconditional.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace WELREREN
{
    [ExecuteInEditMode]
    public class WELRERENTextMesh : TextMeshPro, IPSUIThemedElement
    {
        public bool useTheme = false;
        /// <summary>
        /// Chooses which base color, opacity dictionary entry or error color OnThemedSetup applies.
        /// </summary>
        public WELRERENTextColors textColor;
        public WELRERENTextType textType;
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
                TMP_FontAsset welreRenFont = WELRERENThemeEngine.GetFontAssetForTextType(textType, WELRERENTextStyle.Default );
                if (welreRenFont != null)
                {
                    font = welreRenFont;
                }
                
                // Starting from the current color means an enum value with no matching case leaves
                // the color unchanged.
                Color32 trueColor = color;

                switch (textColor)
                {
                    case WELRERENTextColors.Primary:
                        trueColor = WELRERENThemeEngine.currentTheme.GetBasePrimaryColor;
                        break;
                    case WELRERENTextColors.Secondary:
                        trueColor = WELRERENThemeEngine.currentTheme.GetBaseSecondaryColor;
                        break;
                    // The black and white variants index dictionaries by opacity level, while
                    // Error reads a static color that does not depend on the current theme.
                    case WELRERENTextColors.BlackMax:
                        trueColor = WELRERENThemeEngine.currentTheme.BlackTextColorsDictionary[WELRERENBlackTextColorOpacityLevels.OpacityMax];
                        break;
                    case WELRERENTextColors.BlackMed:
                        trueColor = WELRERENThemeEngine.currentTheme.BlackTextColorsDictionary[WELRERENBlackTextColorOpacityLevels.OpacityMed];
                        break;
                    case WELRERENTextColors.BlackMin:
                        trueColor = WELRERENThemeEngine.currentTheme.BlackTextColorsDictionary[WELRERENBlackTextColorOpacityLevels.OpacityMin];
                        break;
                    case WELRERENTextColors.WhiteMax:
                        trueColor = WELRERENThemeEngine.currentTheme.WhiteTextColorsDictionary[WELRERENWhiteTextColorOpacityLevels.OpacityMax];
                        break;
                    case WELRERENTextColors.WhiteMed:
                        trueColor = WELRERENThemeEngine.currentTheme.WhiteTextColorsDictionary[WELRERENWhiteTextColorOpacityLevels.OpacityMed];
                        break;
                    case WELRERENTextColors.WhiteMin:
                        trueColor = WELRERENThemeEngine.currentTheme.WhiteTextColorsDictionary[WELRERENWhiteTextColorOpacityLevels.OpacityMin];
                        break;
                    case WELRERENTextColors.Error:
                        trueColor = WELRERENTheme.ErrorTextColor;
                        break;
                }
                
                color = trueColor;

                // Uses the same metric lookup as the UI text, keyed by text type.
                WELRERENFontObj themeValues = WELRERENThemeEngine.currentTheme.WELRERENFontObjDictionary[textType];

                if (!overrideFontSize)
                {
                    if (adjustFontSizeToGameObjectScale)
                    {
                        Vector3 lossyScale = transform.lossyScale;
                        float averageScale = (lossyScale.x + lossyScale.y) / 2;
                        // Only the object's own average x/y scale is divided out: font size 12 at
                        // scale 0.1 becomes 120, so the rendered size stays near the theme value.
                        // A zero average scale gives an infinite size.
                        fontSize = themeValues.fontSize *
                                   (1 / averageScale);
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
