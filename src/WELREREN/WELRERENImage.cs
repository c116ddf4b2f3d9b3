/*
 * Image whose color is copied from a palette entry when OnThemedSetup runs with useTheme true; it
 * registers with the theme engine only if useTheme is set at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WELREREN
{
    public class WELRERENImage : Image, IPSUIThemedElement
    {
        public bool useTheme = false;
        [SerializeField]
        public WELRERENColorInPalette themedColor;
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
                // Unlike the gradient, the color is copied once, so a later theme change needs
                // another OnThemedSetup call.
                color = themedColor.color;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            WELRERENThemeEngine.RemoveElementFromThemeEngine(this);
        }
    }
}
