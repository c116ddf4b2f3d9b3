/*
 * Lets a UI gradient take its four corner colors from the theme. While useTheme is true, each
 * color getter resolves its palette entry instead of returning the stored base color.
 * OnThemedSetup only marks the graphic's vertices dirty, so that rebuilding the vertices gives the
 * overridden getters a chance to supply the current theme colors.
 */
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
namespace WELREREN
{
    public class WELRERENGradient : UIGradient, IPSUIThemedElement
    {
        public bool useTheme = false;
        
        public WELRERENColorInPalette m_Color1_In_Palette;
        public WELRERENColorInPalette m_Color2_In_Palette;
        public WELRERENColorInPalette m_Color3_In_Palette;
        public WELRERENColorInPalette m_Color4_In_Palette;
        
        /// <summary>
        /// The setters always write the base value, so while useTheme is true an assigned color is
        /// stored but not returned until theming is switched off.
        /// </summary>
        public override Color color1
        {
            get
            {
                return useTheme ? m_Color1_In_Palette.color : base.color1;
            }
            set => base.color1 = value;
        }
        
        public override Color color2
        {
            get
            {
                return useTheme ? m_Color2_In_Palette.color : base.color2;
            }
            set => base.color2 = value;
        }
        
        public override Color color3
        {
            get
            {
                return useTheme ? m_Color3_In_Palette.color : base.color3;
            }
            set => base.color3 = value;
        }
        
        public override Color color4
        {
            get
            {
                return useTheme ?  m_Color4_In_Palette.color : base.color4;
            }
            set => base.color4 = value;
        }
        
        protected override void Awake()
        {
            base.Awake();
            if (useTheme)
            {
                WELRERENThemeEngine.AddElementToThemeEngine(this);
            }
        }

        /// <summary>
        /// No colors are copied here; the getters resolve them when the vertices are regenerated.
        /// </summary>
        public void OnThemedSetup()
        {
            graphic.SetVerticesDirty();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            WELRERENThemeEngine.RemoveElementFromThemeEngine(this);
        }
    }
}
