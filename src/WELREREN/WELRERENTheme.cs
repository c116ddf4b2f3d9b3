/*
 * Holds styling data: font sizes and font names keyed by text type and style, shadow presets keyed
 * by level enums, and per-instance colour palettes and text-colour opacity tables. The static
 * tables are built once, when the type is first used, and every caller shares them. ThemeWOCurrent
 * builds a fresh instance on each read and fills the palette list. GetSpecificColor and the
 * base-colour getters index that list by colour type and then by position, and return opaque black
 * when either index is out of range. The constructor fills the font-object and text-colour
 * dictionaries but not the palettes, so colour lookups need an instance from ThemeWOCurrent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELREREN
{
    /// <summary>
    /// Combines static data shared across the process (fonts, sizes, shadow presets, two text
    /// colours) with per-instance data (palettes, font objects, text-colour levels). Static members
    /// can be read without an instance, but the colour methods need one whose palettes were filled.
    /// </summary>
    public class WELRERENTheme
    {
        /////////////////////////////////
        //FONT SIZE VARIABLES AND TEXT TYPES-STYLES

        public enum WELRERENShadowType
        {
            /// <summary>
            /// Default is the zero value, so a field or array element of this type that is never
            /// assigned reads as Default.
            /// </summary>
            Default,
            Depth,
            Blurr,
            Inner,
            Text
        }

        /// <summary>
        /// Each member has an entry in textFontShadowPropertyMap, so looking up a declared member
        /// never throws. Big levels use offsetDistance 4 and Small levels use 2, and both Light
        /// levels start at alphaPercentage 10.
        /// </summary>
        public enum TextShadowFontLevels
        {
            Default,
            Big_Light,
            Big_Medium,
            Big_Dark,
            Small_Light,
            Small_Medium,
            Small_Dark
        }
         
        /// <summary>
        /// The integer values follow declaration order, not the percentage. Percent14 is 3,
        /// Percent6 is 4 and Percent2 is 5, so comparing or sorting these values does not order
        /// them by depth. Lookups in depthShadowPropertyMap go by key and are not affected by this.
        /// </summary>
        public enum DepthShadowLevels
        {
            Default,
            Percent4,
            Percent10,
            Percent14,
            Percent6,
            Percent2
        }
        /// <summary>
        /// All eight members have entries in blurryShadowPropertyMap. Level3_5_Up is 6 and
        /// Level3_5_Down is 7, even though the map lists Down first.
        /// </summary>
        public enum BlurryShadowLevels
        {
            Default,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5,
            Level3_5_Up,
            Level3_5_Down
        }
        /// <summary>
        /// There is no Default member, so default(InnerShadowLevels) and the zero value are
        /// Counter_InnerShadow. An unassigned field of this type therefore selects the counter
        /// preset.
        /// </summary>
        public enum InnerShadowLevels
        {
            Counter_InnerShadow,
            Toggle_InnerShadow,
            Bevel_InnerShadow
        }
        /// <summary>
        /// Presets are stored as values in the static maps. Because this is a struct, reading one
        /// returns a copy, and map[key].alphaPercentage = 5 does not compile. To change a preset,
        /// read it, change the copy and assign it back under the same key. Any field not named in
        /// an initializer keeps its zero value (0 or false).
        /// </summary>
        public struct PSTrueShadowProperty
        {
            /// <summary>
            /// No depthShadowPropertyMap entry sets this, so depth presets carry offsetDistance 0
            /// and differ only in depthPercentage.
            /// </summary>
            public int offsetDistance;
            /// <summary>
            /// Depth and text presets set this to 0, and blurry presets range from 4 to 40.
            /// </summary>
            public int blurrSize;
            /// <summary>
            /// The presets in the maps use values from 10 to 100.
            /// </summary>
            public int alphaPercentage;
            /// <summary>
            /// Only 90 and 270 appear in the maps. Level3_5_Up and Level3_5_Down differ from each
            /// other in this angle alone: both have blur 12, distance 6 and alpha 40.
            /// </summary>
            public int offsetAngle;
            /// <summary>
            /// Only innerShadowPropertyMap entries set this to true, and every other map sets it to
            /// false.
            /// </summary>
            public bool innerShadow;
            /// <summary>
            /// This is the only float field. Only depthShadowPropertyMap sets it, with values from
            /// 0 to 14, and every other preset leaves it at 0.
            /// </summary>
            public float depthPercentage;
        }

        /// <summary>
        /// A lookup needs both text type and style. The indexer throws KeyNotFoundException for an
        /// absent pair, such as (H1, Regular) or any HeadingBig type with Regular. Gratification is
        /// listed only with Default. A duplicate key in this initializer throws during static
        /// initialization, and then every use of WELRERENTheme fails.
        /// </summary>
        public static Dictionary<KeyValuePair<WELRERENTextType, WELRERENTextStyle>, string> fontMapping = new Dictionary<KeyValuePair<WELRERENTextType, WELRERENTextStyle>, string>()
                                                                                    {
                                                                                        {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body1, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body1, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body1, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body1, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body2, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body2, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body2, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body2, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body3, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body3, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body3, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Body3, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H1, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H1, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H1, WELRERENTextStyle.Medium),  LatoMediumFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H3, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H3, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H3, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H3, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H4, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H4, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H4, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H4, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text1, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text1, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text1, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text1, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text2, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text2, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text2, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Text2, WELRERENTextStyle.Regular),  LatoRegularFontFileName},
                                                                                        
                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.Gratification, WELRERENTextStyle.Default),  FrankfurterPlainFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig3, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig3, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig3, WELRERENTextStyle.Medium),  LatoMediumFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2_5, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2_5, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2_5, WELRERENTextStyle.Medium),  LatoMediumFontFileName},
                                                                                                 {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.H2_5, WELRERENTextStyle.Regular),  LatoRegularFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig1, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig1, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig1, WELRERENTextStyle.Medium),  LatoMediumFontFileName},

                                                                                            {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig2, WELRERENTextStyle.ExtraBold),  LatoExtraBoldFontFileName},
                                                                                           {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig2, WELRERENTextStyle.Bold),  LatoBoldFontFileName},
                                                                                              {new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(WELRERENTextType.HeadingBig2, WELRERENTextStyle.Medium),  LatoMediumFontFileName}

                                                                                                };
        /// <summary>
        /// Every DepthShadowLevels member has an entry here. Like the other static maps, this field
        /// is public, static and not readonly. Any code can replace the dictionary or edit its
        /// entries, and every later reader in the process sees the change.
        /// </summary>
        public static Dictionary<DepthShadowLevels, PSTrueShadowProperty> depthShadowPropertyMap = new Dictionary<DepthShadowLevels, PSTrueShadowProperty>()
                                                                                    {
                                                                                        {DepthShadowLevels.Default, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage = 0}},
                                                                                        {DepthShadowLevels.Percent4, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage = 4}},
                                                                                        {DepthShadowLevels.Percent10, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage = 10}},
                                                                                        {DepthShadowLevels.Percent14, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage =14 }},
                                                                                        {DepthShadowLevels.Percent6, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage =6 }},
                                                                                        {DepthShadowLevels.Percent2, new PSTrueShadowProperty(){blurrSize = 0, offsetAngle =90, alphaPercentage=100,innerShadow = false,depthPercentage =2 }}
                                                                                        };
        /// <summary>
        /// Level4 stands apart, with blurrSize 40 and alpha 80. Level5 and Level3_5_Up use
        /// offsetAngle 270, while the others use 90. Default and Level5 keep alphaPercentage 100.
        /// </summary>
        public static Dictionary<BlurryShadowLevels, PSTrueShadowProperty> blurryShadowPropertyMap = new Dictionary<BlurryShadowLevels, PSTrueShadowProperty>()
                                                                                    {
                                                                                        { BlurryShadowLevels.Default, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=4, offsetAngle =90,alphaPercentage=100,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level1, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=4, offsetAngle =90,alphaPercentage=10,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level2, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=4, offsetAngle =90,alphaPercentage=40,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level3, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=4, offsetAngle =90,alphaPercentage=25,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level4, new PSTrueShadowProperty(){blurrSize = 40, offsetDistance=10, offsetAngle =90,alphaPercentage=80,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level5, new PSTrueShadowProperty(){blurrSize =15, offsetDistance=10, offsetAngle =270,alphaPercentage=100,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level3_5_Down, new PSTrueShadowProperty(){blurrSize =12, offsetDistance=6, offsetAngle =90,alphaPercentage=40,innerShadow = false}},
                                                                                        { BlurryShadowLevels.Level3_5_Up, new PSTrueShadowProperty(){blurrSize =12, offsetDistance=6, offsetAngle =270,alphaPercentage=40,innerShadow = false}},
                                                                                        };
        /// <summary>
        /// Covers all three InnerShadowLevels members. Bevel_InnerShadow is the only one at
        /// offsetAngle 270. Toggle_InnerShadow has the smallest offset (1) and the highest alpha
        /// (50).
        /// </summary>
        public static Dictionary<InnerShadowLevels, PSTrueShadowProperty> innerShadowPropertyMap = new Dictionary<InnerShadowLevels, PSTrueShadowProperty>()
                                                                                    {
                                                                                        { InnerShadowLevels.Counter_InnerShadow, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=4, alphaPercentage=10, offsetAngle =90, innerShadow = true}},
                                                                                        { InnerShadowLevels.Toggle_InnerShadow, new PSTrueShadowProperty(){blurrSize = 3, offsetDistance=1, alphaPercentage=50, offsetAngle =90, innerShadow = true}},
                                                                                        { InnerShadowLevels.Bevel_InnerShadow, new PSTrueShadowProperty(){blurrSize = 4, offsetDistance=3, alphaPercentage=25, offsetAngle =270, innerShadow = true}}

                                                                                        };
        /// <summary>
        /// Every entry has blurrSize 0 and offsetAngle 90; only offsetDistance and alphaPercentage
        /// vary. Default holds the same values as Small_Light.
        /// </summary>
        public static Dictionary<TextShadowFontLevels, PSTrueShadowProperty> textFontShadowPropertyMap = new Dictionary<TextShadowFontLevels, PSTrueShadowProperty>()
                                                                                    {
                                                                                        { TextShadowFontLevels.Default, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=2, alphaPercentage=10, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Big_Light, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=4, alphaPercentage=10, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Big_Medium, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=4, alphaPercentage=20, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Big_Dark, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=4, alphaPercentage=30, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Small_Light, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=2, alphaPercentage=10, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Small_Medium, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=2, alphaPercentage=20, offsetAngle =90, innerShadow = false}},
                                                                                        { TextShadowFontLevels.Small_Dark, new PSTrueShadowProperty(){blurrSize = 0, offsetDistance=2, alphaPercentage=20, offsetAngle =90, innerShadow = false}}

                                                                                        };


        /// <summary>
        /// The sizes are floats, but all of them are whole numbers. GetFontSizeOfType turns some of
        /// them into strings, and the *FontObj properties copy them into fontSize. Because they are
        /// const, each value is compiled into every caller, so another assembly sees a changed
        /// value only after it is rebuilt.
        /// </summary>
        public const float H1FontSize = 55;
        public const float H2FontSize = 50;
        public const float H3FontSize = 42;
        public const float H4FontSize = 40;
        public const float Body1FontSize = 35;
        public const float Body2FontSize = 32;
        public const float Body3FontSize = 30;
        public const float Text1FontSize = 28;
        public const float Text2FontSize = 25;
        /// <summary>
        /// HeadingBig3 is the smallest of the three HeadingBig sizes (65, against 75 and 90), so
        /// the number after HeadingBig runs opposite to size.
        /// </summary>
        public const float HeadingBig3FontSize = 65;
        /// <summary>
        /// At 45, H2_5 sits between H2 (50) and H3 (42).
        /// </summary>
        public const float H2_5FontSize = 45;
        /// <summary>
        /// 90 is the largest size in the class.
        /// </summary>
        public const float HeadingBig1FontSize = 90;
        public const float HeadingBig2FontSize = 75;


        /// <summary>
        /// fontMapping's static initializer uses these names even though they are declared after
        /// it. This works because const values are fixed at compile time and are not part of static
        /// initialization order. If they became static readonly fields, which initialize in textual
        /// order, fontMapping would store null for each of them.
        /// </summary>
        public const string LatoExtraBoldFontFileName = "Lato-ExtraBold SDF";
        public const string LatoBoldFontFileName = "Lato-Bold SDF";
        public const string LatoMediumFontFileName = "Lato-Medium SDF";
        public const string LatoRegularFontFileName = "Lato-Regular SDF";
        /// <summary>
        /// fontMapping uses this only for the Gratification type with the Default style.
        /// </summary>
        public const string FrankfurterPlainFontFileName = "FrankfurterPlain SDF";


        /// <summary>
        /// Every read builds a new WELRERENTheme with a new palette list, so changes made to one
        /// instance never reach the next read. The base primary and secondary indices are not
        /// assigned here, so they keep the default enum value (0).
        /// </summary>
        public static WELRERENTheme ThemeWOCurrent
        {
            get
            {
                // Running the constructor here gives each new instance its own
                // WELRERENFontObjDictionary and text-colour dictionaries, so those are rebuilt on
                // every read as well.
                WELRERENTheme t = new WELRERENTheme();
                // Theme is a plain settable property, so a caller can change it on the returned
                // instance without affecting any other instance.
                t.Theme = WELRERENThemes.ThemeWOCurrent;
                // The list position is the colour type: GetSpecificColor indexes this list with
                // (int)WELRERENColorType. Reordering, inserting or removing a palette shifts every
                // later type onto different colours. Within a palette, position is the
                // WELRERENIndexInPalette value. Entry counts are 10, 10, 14, 7, 7, 10, 7, 10, 5 and
                // 40. A few entries are not fully opaque (alpha 179, 217, 225).
                t._colorPalettes = new List<UnityEngine.Color32[]>() { new Color32[]{
                new UnityEngine.Color32(21, 0, 134, 255),
                new UnityEngine.Color32(34, 25, 157, 255),
                new UnityEngine.Color32(41, 37, 170, 255),
                new UnityEngine.Color32(50, 48, 182, 255),
                new UnityEngine.Color32(55, 56, 193, 255),
                new UnityEngine.Color32(83, 87, 209, 255),
                new UnityEngine.Color32(114, 118, 217, 255),
                new UnityEngine.Color32(155, 156, 228, 255),
                new UnityEngine.Color32(195, 195, 239, 255),
                new UnityEngine.Color32(231, 231, 249, 255)},new Color32[]{
                new UnityEngine.Color32(13, 16, 192, 255),
                new UnityEngine.Color32(56, 30, 206, 255),
                new UnityEngine.Color32(74, 35, 214, 255),
                new UnityEngine.Color32(92, 44, 224, 255),
                new UnityEngine.Color32(104, 48, 230, 255),
                new UnityEngine.Color32(130, 80, 241, 255),
                new UnityEngine.Color32(156, 114, 244, 255),
                new UnityEngine.Color32(185, 156, 246, 255),
                new UnityEngine.Color32(213, 196, 249, 255),
                new UnityEngine.Color32(239, 231, 253, 255)},new Color32[]{
                new UnityEngine.Color32(74, 73, 143, 255),
                new UnityEngine.Color32(112, 97, 152, 255),
                new UnityEngine.Color32(150, 143, 172, 255),
                new UnityEngine.Color32(195, 191, 208, 255),
                new UnityEngine.Color32(209, 206, 218, 255),
                new UnityEngine.Color32(228, 227, 227, 255),
                new UnityEngine.Color32(224, 217, 246, 255),
                new UnityEngine.Color32(237, 239, 255, 255),
                new UnityEngine.Color32(252, 251, 255, 255),
                new UnityEngine.Color32(255, 255, 255, 255),
                new UnityEngine.Color32(0, 0, 0, 255),
                new UnityEngine.Color32(153, 153, 153, 179),
                new UnityEngine.Color32(24, 15, 46, 217),
                new UnityEngine.Color32(97, 97, 97, 255)},new Color32[]{
                 new UnityEngine.Color32(3, 145, 77, 255),
                new UnityEngine.Color32(19, 164, 89, 255),
                new UnityEngine.Color32(29, 179, 98, 255),
                new UnityEngine.Color32(75, 191, 122, 255),
                new UnityEngine.Color32(111, 202, 145, 255),
                new UnityEngine.Color32(196, 249, 216, 225),
                new UnityEngine.Color32(21, 97, 97, 255)},new Color32[]{
                new UnityEngine.Color32(134, 95, 185, 255),
                new UnityEngine.Color32(193, 156, 221, 255),
                new UnityEngine.Color32(228, 158, 240, 255),
                new UnityEngine.Color32(166, 166, 238, 255),
                new UnityEngine.Color32(230, 195, 249, 255),
                new UnityEngine.Color32(226, 57, 169, 255),
                new UnityEngine.Color32(222, 33, 135, 255)},new Color32[]{
                new UnityEngine.Color32(110, 72, 159, 255),
                new UnityEngine.Color32(206, 149, 251, 255),
                new UnityEngine.Color32(180, 148, 250, 255),
                new UnityEngine.Color32(171, 80, 215, 255),
                new UnityEngine.Color32(213, 170, 246, 255),
                new UnityEngine.Color32(194, 136, 240, 255),
                new UnityEngine.Color32(127, 110, 235, 255),
                new UnityEngine.Color32(209, 145, 241, 255),
                new UnityEngine.Color32(143, 51, 200, 255),
                new UnityEngine.Color32(93, 28, 129, 255)},new Color32[]{
                new UnityEngine.Color32(59, 98, 170, 255),
                new UnityEngine.Color32(136, 170, 229, 255),
                new UnityEngine.Color32(146, 170, 255, 255),
                new UnityEngine.Color32(66, 133, 233, 255),
                new UnityEngine.Color32(160, 194, 255, 255),
                new UnityEngine.Color32(84, 153, 234, 255),
                new UnityEngine.Color32(193, 207, 255, 255)},new Color32[]{
                 new UnityEngine.Color32(23, 100, 136, 255),
                new UnityEngine.Color32(116, 193, 236, 255),
                new UnityEngine.Color32(87, 209, 217, 255),
                new UnityEngine.Color32(83, 170, 246, 255),
                new UnityEngine.Color32(138, 209, 248, 255),
                new UnityEngine.Color32(52, 141, 151, 255),
                new UnityEngine.Color32(45, 86, 126, 255),
                new UnityEngine.Color32(69, 208, 238, 255),
                new UnityEngine.Color32(210, 239, 255, 255),
                new UnityEngine.Color32(155, 212, 244, 255)},new Color32[]{
                 new UnityEngine.Color32(126, 89, 53, 255),
                new UnityEngine.Color32(208, 166, 102, 255),
                new UnityEngine.Color32(252, 196, 112, 255),
                new UnityEngine.Color32(236, 148, 84, 255),
                new UnityEngine.Color32(251, 203, 131, 255)},new Color32[]{
                new UnityEngine.Color32(236, 93, 84, 255),
                new UnityEngine.Color32(222, 66, 44, 255),
                new UnityEngine.Color32(238, 66, 66, 255),
                new UnityEngine.Color32(207, 49, 49, 255),
                new UnityEngine.Color32(255, 245, 152, 255),
                new UnityEngine.Color32(255, 215, 113, 255),
                new UnityEngine.Color32(255, 213, 105, 255),
                new UnityEngine.Color32(255, 161, 73, 255),
                new UnityEngine.Color32(225, 151, 39, 255),
                new UnityEngine.Color32(248, 149, 95, 255),
                new UnityEngine.Color32(237, 97, 68, 255),
                new UnityEngine.Color32(125, 112, 255, 255),
                new UnityEngine.Color32(167, 157, 248, 255),
                new UnityEngine.Color32(142, 131, 234, 255),
                new UnityEngine.Color32(231, 227, 243, 255),
                new UnityEngine.Color32(176, 183, 255, 255),
                new UnityEngine.Color32(143, 147, 246, 255),
                new UnityEngine.Color32(203, 103, 227, 255),
                new UnityEngine.Color32(234, 122, 162, 255),
                new UnityEngine.Color32(232, 101, 176, 255),
                new UnityEngine.Color32(156, 119, 236, 255),
                new UnityEngine.Color32(134, 60, 18, 255),
                new UnityEngine.Color32(255, 249, 226, 255),
                new UnityEngine.Color32(255, 237, 184, 255),
                new UnityEngine.Color32(230, 101, 144, 255),
                new UnityEngine.Color32(204, 76, 135, 255),
                new UnityEngine.Color32(157, 52, 101, 255),
                new UnityEngine.Color32(255, 232, 22, 255),
                new UnityEngine.Color32(251, 181, 46, 255),
                new UnityEngine.Color32(227, 227, 227, 255),
                new UnityEngine.Color32(168, 169, 169, 255),
                new UnityEngine.Color32(237, 181, 101, 255),
                new UnityEngine.Color32(207, 130, 39, 255),
                new UnityEngine.Color32(24, 119, 242, 255),
                new UnityEngine.Color32(16, 89, 184, 255),
                new UnityEngine.Color32(222, 66, 44, 255),
                new UnityEngine.Color32(19, 105, 216, 255),
                new UnityEngine.Color32(157, 161, 246, 255),
                new UnityEngine.Color32(124, 129, 242, 255),
                new UnityEngine.Color32(100, 103, 209, 255)
            }};
                // The caller owns the returned object. Holding on to it is how to reuse one
                // palette set instead of allocating 120 Color32 values across ten arrays on every
                // read.
                return t;
            }
        }

        /// <summary>
        /// Each read builds a new WELRERENFontObj with only fontSize set from the matching
        /// constant. The constructor reads these once per theme instance, so each theme gets its
        /// own objects.
        /// </summary>
        public static WELRERENFontObj H1FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.H1FontSize }; }
        public static WELRERENFontObj H2FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.H2FontSize }; }
        public static WELRERENFontObj H3FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.H3FontSize }; }
        public static WELRERENFontObj H4FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.H4FontSize }; }
        /// <summary>
        /// Body1FontSize is also the value that GetFontSizeOfType returns from its default branch.
        /// </summary>
        public static WELRERENFontObj Body1FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.Body1FontSize }; }
        public static WELRERENFontObj Body2FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.Body2FontSize }; }
        public static WELRERENFontObj Body3FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.Body3FontSize }; }
        public static WELRERENFontObj Text1FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.Text1FontSize }; }
        public static WELRERENFontObj Text2FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.Text2FontSize }; }
        /// <summary>
        /// No fontSize is set here, so Gratification keeps the WELRERENFontObj default.
        /// </summary>
        public static WELRERENFontObj GratificationFontObj { get => new WELRERENFontObj(); }
        /// <summary>
        /// GetFontSizeOfType has no case for these four walkthrough types, so their own sizes are
        /// available here and in the constants.
        /// </summary>
        public static WELRERENFontObj HeadingBig3FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.HeadingBig3FontSize }; }
        public static WELRERENFontObj H2_5FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.H2_5FontSize }; }
        public static WELRERENFontObj HeadingBig1FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.HeadingBig1FontSize }; }
        public static WELRERENFontObj HeadingBig2FontObj { get => new WELRERENFontObj() { fontSize = WELRERENTheme.HeadingBig2FontSize }; }

        /// <summary>
        /// Built in the constructor with one entry for each of 14 text types. readonly stops the
        /// field from being pointed at another dictionary, but Add, Remove and item assignment
        /// still work on it. The indexer throws KeyNotFoundException for a type that is not listed,
        /// and TryGetValue avoids that.
        /// </summary>
        public readonly Dictionary<WELRERENTextType, WELRERENFontObj> WELRERENFontObjDictionary;

        /// <summary>
        /// Only the nine listed types have their own case. Every other type, such as Gratification,
        /// H2_5 and the HeadingBig types, falls to the Body1 size "35", even though
        /// WELRERENFontObjDictionary gives those types their own sizes. The float is returned as text:
        /// the sizes are whole numbers, so 55 becomes "55".
        /// </summary>
        public static string GetFontSizeOfType(WELRERENTextType textType)
        {
            // Every path through the switch assigns this, including default, so it is definitely
            // assigned by the time it is returned.
            string fontSize;

            // float.ToString() uses the current culture. Whole values such as 42 print without a
            // separator, but a fractional size such as 32.5 would print as "32,5" under a culture
            // that uses a decimal comma.
            switch (textType)
            {
                case WELRERENTextType.Body1:
                    fontSize = WELRERENTheme.Body1FontSize.ToString();
                    break;
                case WELRERENTextType.Body2:
                    fontSize = WELRERENTheme.Body2FontSize.ToString();
                    break;

                case WELRERENTextType.Body3:
                    fontSize = WELRERENTheme.Body3FontSize.ToString();
                    break;

                case WELRERENTextType.H1:
                    fontSize = WELRERENTheme.H1FontSize.ToString();
                    break;

                case WELRERENTextType.H2:
                    fontSize = WELRERENTheme.H2FontSize.ToString();
                    break;

                case WELRERENTextType.H3:
                    fontSize = WELRERENTheme.H3FontSize.ToString();
                    break;
                case WELRERENTextType.H4:
                    fontSize = WELRERENTheme.H4FontSize.ToString();
                    break;

                case WELRERENTextType.Text1:
                    fontSize = WELRERENTheme.Text1FontSize.ToString();
                    break;

                case WELRERENTextType.Text2:
                    fontSize = WELRERENTheme.Text2FontSize.ToString();
                    break;

                // Also reached by any integer cast to WELRERENTextType that matches no member.
                default: fontSize = WELRERENTheme.Body1FontSize.ToString(); break;
            }

            return fontSize;
        }
               
        /////////////////////////////////
        //COLOR VARIABLES AND FUNCTIONS
        private List<Color32[]> _colorPalettes;

        /// <summary>
        /// Read only through GetBasePrimaryColor, where it picks the entry within the palette for
        /// WELRERENColorType.Primary.
        /// </summary>
        private WELRERENIndexInPalette _basePrimaryColor;
        /// <summary>
        /// Read only through GetBaseSecondaryColor, where it picks the entry within the palette for
        /// WELRERENColorType.Secondary.
        /// </summary>
        private WELRERENIndexInPalette _baseSecondaryColor;

        /// <summary>
        /// Parses the string with Unity's ColorUtility, which accepts forms such as "#RRGGBB",
        /// "#RRGGBBAA" and names such as "red"; "#RRGGBB" gets full alpha. The float Color converts
        /// implicitly to Color32, so "#FF8000" comes back as (255, 128, 0, 255).
        /// </summary>
        public static Color32 GetColor(string hexColorStr)
        {
            // Left unassigned here because the out argument assigns it before the return.
            Color convColor;
            ColorUtility.TryParseHtmlString(hexColorStr, out convColor);
            return convColor;
        }

        /// <summary>
        /// Both base getters go through GetSpecificColor. A palette or index out of range gives
        /// opaque black rather than an exception, and the same null-palette rule applies.
        /// </summary>
        public Color32 GetBasePrimaryColor { get => GetSpecificColor(WELRERENColorType.Primary, _basePrimaryColor); }
        public Color32 GetBaseSecondaryColor { get => GetSpecificColor(WELRERENColorType.Secondary, _baseSecondaryColor); }

        /// <summary>
        /// Applies the same two bounds tests as GetSpecificColor. For non-negative enum values, it
        /// is true exactly when that method returns a palette entry rather than its black fallback.
        /// Example: the palette at list position 3 has 7 entries, so index 6 gives 6 &lt; 6, which
        /// is false, and the result is true. Index 7 gives 6 &lt; 7, which is true, and the result
        /// is false. The &amp;&amp; stops before the array is read when the palette position is
        /// past the end.
        /// </summary>
        public bool IsIndexInPalette(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette)
        {
            return _colorPalettes.Count > (int)colorType &&
                   !((_colorPalettes[(int)colorType].Length - 1) < (int)indexInPalette);
        }

        /// <summary>
        /// Palettes are assigned only in ThemeWOCurrent. On an instance made with the constructor
        /// alone, the list is null and this throws NullReferenceException. Callers cannot tell the
        /// fallback from a real black entry, because list position 2 holds (0,0,0,255) at index 10.
        /// Use IsIndexInPalette when that difference matters.
        /// </summary>
        public Color32 GetSpecificColor(WELRERENColorType colorType, WELRERENIndexInPalette indexInPalette)
        {
            // Returned unchanged when either bounds test fails. Example: list position 8 has 5
            // entries, so index 5 gives 4 < 5 and this black is returned.
            Color32 result = new Color32(0, 0, 0, 255);
            int i = (int)colorType, j = (int)indexInPalette;
            // The outer test guards the list position, and the inner one guards the array
            // position.
            if (_colorPalettes.Count > i)
            {
                // Equivalent to j < Length, written as "not past the last index".
                if (!((_colorPalettes[i].Length - 1) < j))
                {
                    // Color32 is a struct, so the caller gets a copy and cannot change the stored
                    // palette through it.
                    result = _colorPalettes[i][j];
                }
            }
            return result;
        }



        /// <summary>
        /// Static and not readonly, so every theme instance shares it and any code can assign it.
        /// An assignment changes the colour for all later readers, while each read hands out a copy
        /// of the struct.
        /// </summary>
        public static Color32 ErrorTextColor = new Color32(255, 0, 0, 255);
        /// <summary>
        /// Opaque, like ErrorTextColor, and does not depend on a theme instance or its palettes.
        /// </summary>
        public static Color32 GreenTextColor = new Color32(9, 178, 97, 255);
        /////////////////////////////////
        //THEME

        public WELRERENThemes Theme { get; set; }

        /////////////////////////////////
        //TEXT-COLOR RELATED

        public readonly Dictionary<WELRERENBlackTextColorOpacityLevels, Color32> BlackTextColorsDictionary;
        /// <summary>
        /// Follows the same pattern as BlackTextColorsDictionary: one entry per opacity level,
        /// created per instance, with the field readonly but its contents editable.
        /// </summary>
        public readonly Dictionary<WELRERENWhiteTextColorOpacityLevels, Color32> WhiteTextColorsDictionary;

        /////////////////////////////////

        public WELRERENTheme()
        {
            // Every WELRERENTextType used by fontMapping has an entry here. Adding a text type needs
            // an entry here, in fontMapping and in a size constant.
            WELRERENFontObjDictionary = new Dictionary<WELRERENTextType, WELRERENFontObj>()
                        {
                            { WELRERENTextType.H1,H1FontObj},
                            { WELRERENTextType.H2,H2FontObj},
                            { WELRERENTextType.H3,H3FontObj},
                            { WELRERENTextType.H4,H4FontObj},
                            { WELRERENTextType.Body1,Body1FontObj},
                            { WELRERENTextType.Body2,Body2FontObj},
                            { WELRERENTextType.Body3,Body3FontObj},
                            { WELRERENTextType.Text1,Text1FontObj},
                            { WELRERENTextType.Text2,Text2FontObj},
                            { WELRERENTextType.Gratification,GratificationFontObj },
            
                            //////////////
                            ///WALKTHROUGH
                            { WELRERENTextType.HeadingBig3,HeadingBig3FontObj },
                            { WELRERENTextType.H2_5,H2_5FontObj },
                            { WELRERENTextType.HeadingBig1,HeadingBig1FontObj },
                            { WELRERENTextType.HeadingBig2,HeadingBig2FontObj } 
                       
                        };

            // Pure black at three alphas out of 255: 222, 153 and 97, which is about 87%, 60% and
            // 38%.
            BlackTextColorsDictionary = new Dictionary<WELRERENBlackTextColorOpacityLevels, Color32>()
            {
                { WELRERENBlackTextColorOpacityLevels.OpacityMax,new Color32(0,0,0,222)},
                { WELRERENBlackTextColorOpacityLevels.OpacityMed,new Color32(0,0,0,153)},
                { WELRERENBlackTextColorOpacityLevels.OpacityMin,new Color32(0,0,0,97)}
            };

            // White at 255, 168 and 97. OpacityMax here is fully opaque, unlike black's 222, and
            // OpacityMin matches black's 97.
            WhiteTextColorsDictionary = new Dictionary<WELRERENWhiteTextColorOpacityLevels, Color32>()
            {
                { WELRERENWhiteTextColorOpacityLevels.OpacityMax,new Color32(255,255,255,255)},
                { WELRERENWhiteTextColorOpacityLevels.OpacityMed,new Color32(255,255,255,168)},
                { WELRERENWhiteTextColorOpacityLevels.OpacityMin,new Color32(255,255,255,97)}
            };


        }

    }
}
