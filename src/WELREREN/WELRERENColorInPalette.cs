/*
 * Describes a theme color by palette type and index and resolves it against the theme engine's
 * current theme every time color is read, optionally replacing the alpha with a percentage.
 * Nothing is cached, so switching the current theme changes every later read.
 */
using System;
using UnityEngine;

namespace WELREREN
{
    [System.Serializable]
    public class WELRERENColorInPalette
    {
        public WELRERENColorType colorTyping;
        public WELRERENIndexInPalette colorIndex;
        public int alphaPercent;
        public bool overrideAlphaValue = false;
        /// <summary>
        /// The alpha percent is scaled with integer math, so 50 gives 12750 / 100 = 127; the
        /// expected range is 0 to 100.
        /// </summary>
        public Color color {
            get {
                Color32 specificColor = WELRERENThemeEngine.currentTheme.GetSpecificColor(colorTyping, colorIndex);
                if (overrideAlphaValue)
                {
                    specificColor.a = (byte) ((alphaPercent * 255) / 100);
                }
                return specificColor;
            }
        }

        /// <summary>
        /// Leaves overrideAlphaValue false, so the palette's own alpha is returned.
        /// </summary>
        public WELRERENColorInPalette(WELRERENColorType colorType, WELRERENIndexInPalette colorIndexInPalette)
        {
            this.colorTyping = colorType;
            this.colorIndex = colorIndexInPalette;
        }
        
        public WELRERENColorInPalette(WELRERENColorType colorType, WELRERENIndexInPalette colorIndexInPalette, int alphaPercent)
        {
            this.colorTyping = colorType;
            this.colorIndex = colorIndexInPalette;
            overrideAlphaValue = true;
            this.alphaPercent = alphaPercent;
        }

        /// <summary>
        /// Builds an uppercase #RRGGBB string and drops alpha; for example, r=255, g=0, b=16 gives
        /// #FF0010.
        /// </summary>
        public static string GetHexForColor(WELRERENColorType pallete, WELRERENIndexInPalette color)
        {
            WELRERENColorInPalette tempColor =
                new WELRERENColorInPalette(pallete, color);
            Color32 trueColor = tempColor.color;
            return "#" + trueColor.r.ToString("X2") + trueColor.g.ToString("X2") +
                   trueColor.b.ToString("X2");
        }
    }
}
