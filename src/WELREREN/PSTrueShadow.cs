/*
 * Drives a TrueShadow component from the active theme. If theming is on at Awake, the component
 * registers with the theme engine. OnThemedSetup then picks one preset from the theme's map for
 * the selected shadow type and level. It writes the preset's alpha into the themed color object,
 * then derives offset distance, blur size, angle, color and inset from the preset. Offset can
 * depend on the RectTransform height or on the current offsets of other PSTrueShadow components,
 * so those components must be set first.
 */
using LeTai.TrueShadow;
using UnityEngine;

namespace WELREREN
{
    public class PSTrueShadow : TrueShadow, IPSUIThemedElement
    {
        /// <summary>
        /// When this is false at Awake the component never registers and OnThemedSetup does
        /// nothing, so switching it on after Awake does not register the component.
        /// </summary>
        [SerializeField]
        private bool _useThemes;

        /// <summary>
        /// Selects which of the four level fields below is read; the levels belonging to other
        /// types are ignored.
        /// </summary>
        [SerializeField]
        private WELRERENTheme.WELRERENShadowType _shadowType;

        [SerializeField]
        private WELRERENTheme.DepthShadowLevels _depthShadowLevel;

        [SerializeField]
        private WELRERENTheme.BlurryShadowLevels _blurryShadowLevel;

        [SerializeField]
        private WELRERENTheme.InnerShadowLevels _innerShadowLevel;

        [SerializeField]
        private WELRERENTheme.TextShadowFontLevels _textShadowFontLevel;

        /// <summary>
        /// OnThemedSetup overwrites this object's alpha settings, so any alpha set in the inspector
        /// is replaced by the preset's percentage.
        /// </summary>
        [SerializeField]
        private WELRERENColorInPalette _themedColor;

        /// <summary>
        /// Only the Blurr type and the fallback branch honour this flag; Inner and Depth ignore it.
        /// </summary>
        [SerializeField]
        private bool _calculateOffset;

        /// <summary>
        /// When offset calculation is on, the offsets of these components are added to this
        /// shadow's own offset; every entry must be non-null.
        /// </summary>
        [SerializeField]
        private PSTrueShadow[] _otherTrueShadowComponents;

        #region Properties

        public WELRERENTheme.WELRERENShadowType ShadowType
        {
            get => _shadowType;
            set => _shadowType = value;
        }

        public WELRERENTheme.DepthShadowLevels DepthShadowLevel
        {
            get => _depthShadowLevel;
            set => _depthShadowLevel = value;
        }

        public WELRERENTheme.BlurryShadowLevels BlurryShadowLevel
        {
            get => _blurryShadowLevel;
            set => _blurryShadowLevel = value;
        }

        public WELRERENTheme.InnerShadowLevels InnerShadowLevel
        {
            get => _innerShadowLevel;
            set => _innerShadowLevel = value;
        }

        public WELRERENTheme.TextShadowFontLevels TextShadowFontLevel
        {
            get => _textShadowFontLevel;
            set => _textShadowFontLevel = value;
        }

        public WELRERENColorInPalette ThemedColor
        {
            get => _themedColor;
            set => _themedColor = value;
        }

        public bool UseThemes
        {
            get => _useThemes;
            set => _useThemes = value;
        }

        #endregion

        /// <summary>
        /// Registration happens only here, so UseThemes must already be true when the component
        /// awakes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (_useThemes)
            {
                WELRERENThemeEngine.AddElementToThemeEngine(this);
            }
        }

        public void OnThemedSetup()
        {
            if (_useThemes)
            {
                WELRERENTheme.PSTrueShadowProperty currentShadowProperty = new WELRERENTheme.PSTrueShadowProperty();
                // Each branch reads the preset for the level that matches the shadow type.
                switch (_shadowType)
                {
                    case WELRERENTheme.WELRERENShadowType.Blurr:
                        currentShadowProperty = WELRERENTheme.blurryShadowPropertyMap[_blurryShadowLevel];
                        break;

                    case WELRERENTheme.WELRERENShadowType.Depth:
                        currentShadowProperty = WELRERENTheme.depthShadowPropertyMap[_depthShadowLevel];
                        break;

                    case WELRERENTheme.WELRERENShadowType.Inner:
                        currentShadowProperty = WELRERENTheme.innerShadowPropertyMap[_innerShadowLevel];
                        break;

                    case WELRERENTheme.WELRERENShadowType.Text:
                        currentShadowProperty = WELRERENTheme.textFontShadowPropertyMap[_textShadowFontLevel];
                        break;

                    // An unlisted shadow type returns before anything is written, leaving color,
                    // offset and size as they were.
                    default:
                        return;
                }
                
                // Alpha is forced on the serialized color object itself, so the preset's
                // percentage applies to every later read of its color.
                ThemedColor.overrideAlphaValue = true;
                ThemedColor.alphaPercent = currentShadowProperty.alphaPercentage;
                
                // Offset and size depend on the shadow type and are handled by the helpers; the
                // remaining properties map one-to-one from the preset.
                CheckAndSetOffsetDistance(currentShadowProperty);
                CheckAndSetBlurrSize(currentShadowProperty.blurrSize);
                
                OffsetAngle = currentShadowProperty.offsetAngle;
                Color = _themedColor.color;
                Inset = currentShadowProperty.innerShadow;
                DisableFitCompensation = true;
            }
        }

        /// <summary>
        /// Inner doubles the preset distance, so 3 becomes 6. Depth scales with the element height.
        /// Blurr and every other type add the summed offsets of the listed components when
        /// calculation is on: a preset of 2 with others at 4 and 6 gives 12.
        /// </summary>
        private void CheckAndSetOffsetDistance(WELRERENTheme.PSTrueShadowProperty shadowProperty)
        {
            switch (_shadowType)
            {
                case WELRERENTheme.WELRERENShadowType.Blurr:
                    if (_calculateOffset)
                    {
                        float totalOffset = GetTotalOffset();
                        OffsetDistance = (shadowProperty.offsetDistance + totalOffset);
                    }
                    else
                    {
                        OffsetDistance = shadowProperty.offsetDistance;
                    }

                    break;

                case WELRERENTheme.WELRERENShadowType.Inner:
                    OffsetDistance = shadowProperty.offsetDistance * 2;
                    break;

                case WELRERENTheme.WELRERENShadowType.Depth:
                    OffsetDistance = GetOffsetDistanceForDepthShadow(shadowProperty);
                    break;
                default:
                    if (_calculateOffset)
                    {
                        float totalOffset = GetTotalOffset();
                        OffsetDistance = shadowProperty.offsetDistance + totalOffset;
                    }
                    else
                    {
                        OffsetDistance = shadowProperty.offsetDistance;
                    }
                

                    break;
            }
        }

        /// <summary>
        /// Treats depthPercentage as a percent of the RectTransform height and rounds to a whole
        /// number: depth 10 on a rect 57 units high gives 5.7, which rounds to 6. A rect of height
        /// 0 gives 0.
        /// </summary>
        private float GetOffsetDistanceForDepthShadow(WELRERENTheme.PSTrueShadowProperty shadowProperty)
        {
            float depth = shadowProperty.depthPercentage;
            Rect rect = GetComponent<RectTransform>().rect;
            float height = rect.height;
            int actualDepthPercentage = Mathf.RoundToInt((depth * (height / 100)));
            return actualDepthPercentage;
        }

        /// <summary>
        /// Reads the other components' OffsetDistance as it stands at call time, so any that are
        /// themed after this one contribute their previous offsets. A null or empty array yields 0.
        /// </summary>
        private float GetTotalOffset()
        {
            float totalOffset = 0;
            if (_otherTrueShadowComponents == null || _otherTrueShadowComponents.Length == 0) return totalOffset;
            for (int i = 0; i < _otherTrueShadowComponents.Length; i++)
            {
                totalOffset += _otherTrueShadowComponents[i].OffsetDistance;
            }

            return totalOffset;
        }

        /// <summary>
        /// Inner shadows get twice the preset blur, for example 4 becomes 8, matching the doubled
        /// offset.
        /// </summary>
        private void CheckAndSetBlurrSize(int blurrSize)
        {
            switch (_shadowType)
            {
                case WELRERENTheme.WELRERENShadowType.Inner:
                    Size = blurrSize * 2;
                    break;

                default:
                    Size = blurrSize;
                    break;
            }
        }

        /// <summary>
        /// Removal is unconditional and includes components that never registered because theming
        /// was off at Awake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            WELRERENThemeEngine.RemoveElementFromThemeEngine(this);
        }
    }
}
