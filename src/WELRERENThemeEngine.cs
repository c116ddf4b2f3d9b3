/*
 * Keeps a static registry of themed UI elements and resolves TextMeshPro fonts for pairs of text
 * type and text style. An element gets OnThemedSetup when it is registered and again whenever
 * InvokeThemedActions walks the list. Fonts load from the "common" bundle and are cached by file
 * name. OnDestroy sets the list to null, after which registering still runs setup but no longer
 * stores the element.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WELREREN;
using TMPro;

public class WELRERENThemeEngine : MonoBehaviour {



    public static WELRERENTheme currentTheme = WELRERENTheme.ThemeWOCurrent;
    public static List<WELREREN.IPSUIThemedElement> themedActions = new List<WELREREN.IPSUIThemedElement>();

	public static TMP_FontAsset FontFace1;
	public static TMP_FontAsset FontFace2;
	public static Dictionary<string, TMP_FontAsset> FontCache = new Dictionary<string, TMP_FontAsset>();


	public const string REMOVE_THIS_BEFORE_RELEASE = "tobedeleted";

	private static TMP_FontAsset GetFontAsset(string fontFileName)
	{
		// A cache hit needs a non-null entry; a failed load is never cached, so a missing font is
		// loaded again and logged on every request.
		if(FontCache.ContainsKey(fontFileName) && FontCache[fontFileName] != null)
		{
			return FontCache[fontFileName];
		}

		TMP_FontAsset font = null;
		font = (TMP_FontAsset)WordOnAssetLoader.LoadAsset(font, PSAssetLoader.AssetTypes.ASSET_TYPE_FONT, fontFileName, "common", false);

		if(font != null)
		{
			FontCache[fontFileName] = font;
			return font;
		}
		else
		{
			PSGameUtil.LoggerError("WELRERENThemeEngine", "GetFontAsset", fontFileName + " not found in bundle atlasbundlew");
			return null;
		}
	}

    void InvokeThemedActions()
    {
        if (themedActions != null)
        {
            foreach (IPSUIThemedElement act in themedActions)
            {
                act.OnThemedSetup();
            }
        }
    }

	public static void AddElementToThemeEngine(IPSUIThemedElement themedAction)
	{
		if(themedActions != null)
		{
			themedActions.Add(themedAction);
		}

		themedAction.OnThemedSetup();
	}

	public static void RemoveElementFromThemeEngine(IPSUIThemedElement themedAction)
	{
		if(themedActions != null && themedActions.Contains(themedAction))
		{
			themedActions.Remove(themedAction);
		}
	}

	void Awake()
	{
		if(themedActions == null)
		{
			themedActions = new List<WELREREN.IPSUIThemedElement>();
		}
	}

	void OnDestroy()
	{
		// After this, Add and Remove skip the list; Awake creates a new one only when another
		// instance wakes.
		themedActions = null;

	}

	public static TMP_FontAsset GetFontAssetForTextType(WELRERENTextType textType, WELRERENTextStyle textStyle = WELRERENTextStyle.Default)
	{
		string fontName = "";
		try
		{
			// A missing type and style pair makes the dictionary indexer throw; that case and an
			// empty mapped name both fall back to "Lato-Bold SDF".
			fontName = WELRERENTheme.fontMapping[new KeyValuePair<WELRERENTextType, WELRERENTextStyle>(textType, textStyle)];
			if(string.IsNullOrEmpty(fontName))
			{
				fontName = "Lato-Bold SDF";
			}
		}		
		catch(Exception)
		{
			fontName = "Lato-Bold SDF";
		}

		return  GetFontAsset(fontName);
	}
}
