/*
 * Switches a leaderboard tab button between selected, unselected and locked looks by recolouring
 * its themed image and text. The selected state shows a fully opaque white image and stops that
 * image taking taps. The unselected state makes the image fully transparent and clickable again.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTabButtonV2: MonoBehaviour
{
	[SerializeField]
	private WELRERENImage _buttonImage = null;

	[SerializeField]
	private WELRERENText _buttonText = null;

	[SerializeField]
	private Button _button = null;

	private static WELRERENColorInPalette ENABLED_BUTTON_TEXT_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1);
	private static WELRERENColorInPalette DISABLED_BUTTON_TEXT_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
	private static WELRERENColorInPalette WHITE_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);
	private static int DISABLED_ALPHA_PERCENTAGE = 0;
	private static int ENABLED_ALPHA_PERCENTAGE = 100;
	
	private bool _isEnabled;

	public void SetupEnabledState()
	{
		_buttonImage.themedColor = WHITE_COLOR;
		// The alpha override lets the same white colour be fully opaque at 100 or invisible at 0.
		_buttonImage.themedColor.overrideAlphaValue = true;
		_buttonImage.themedColor.alphaPercent = ENABLED_ALPHA_PERCENTAGE;
		_buttonImage.OnThemedSetup();
		
		_buttonText.themedColor = ENABLED_BUTTON_TEXT_COLOR;
		_buttonText.OnThemedSetup();
		
		// A selected tab ignores taps on its image, so it cannot be chosen again.
		_buttonImage.raycastTarget = false;
	}

	public void SetupDisabledState()
	{
		_buttonImage.themedColor = WHITE_COLOR;
		_buttonImage.themedColor.overrideAlphaValue = true;
		_buttonImage.themedColor.alphaPercent = DISABLED_ALPHA_PERCENTAGE;
		_buttonImage.OnThemedSetup();
		
		_buttonText.themedColor = DISABLED_BUTTON_TEXT_COLOR;
		_buttonText.OnThemedSetup();
		
		_buttonImage.raycastTarget = true;
	}

	/// <summary>
	/// Only the image is recoloured, and the text and tap state are left as they were.
	/// </summary>
	public void SetupLockedColor(WELRERENColorInPalette lockedColor)
	{
		_buttonImage.themedColor = lockedColor;
		_buttonImage.OnThemedSetup();
	}
}
