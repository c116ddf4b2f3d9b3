/*
 * Drives one tab of a bottom navigation bar between a selected and an unselected look.
 * SetSelectedState and SetUnselectedState move the icon and badge, swap the icon sprite, restyle
 * the label and toggle the Button, and hand the scaling to a single DOTween sequence. Each new
 * sequence kills the previous one, so rapid switching never leaves two tweens fighting over the
 * icon scale. HighlightTab and RemoveHighlightFromTab add and remove a sorting Canvas so the tab
 * can draw above the rest of the UI. ResetButton clears the highlight, the badge and every
 * OnIncomingAlert subscriber.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;


public class BottomNavHudButton : MonoBehaviour
{
	private static readonly Vector2 UNSELECTED_ICON_POS = new Vector2(0, 57);
	/// <summary>
	/// Icon scales are expressed against a 64 unit base: 50/64 ≈ 0.78 unselected, 70/64 ≈ 1.09
	/// selected, and 75/64 ≈ 1.17 as the overshoot peak of the selection animation.
	/// </summary>
	private static readonly Vector3 UNSELECTED_ICON_SCALE = new Vector3(50 / 64f, 50 / 64f, 1);
	private static readonly Vector2 UNSELECTED_JEWEL_NOTIF_POS = new Vector2(-64, -5);
	private static readonly Vector2 UNSELECTED_JEWEL_NOTIF_SCALE = new Vector2(0.43f, 0.44f);
	private static readonly WELRERENColorInPalette UNSELECTED_ICON_TEXT_COLOR
		= new WELRERENColorInPalette(WELRERENColorType.Neutrals,
			WELRERENIndexInPalette._10);

	private static readonly Vector2 SELECTED_ICON_POS = new Vector2(0, 50);
	private static readonly Vector3 SELECTED_ICON_SCALE = new Vector3(70 / 64f, 70 / 64f, 1);
	private static readonly Vector3 SELECTED_ICON_SCALE_MIDDLE = new Vector3(75 / 64f, 75 / 64f, 1);

	private static readonly Vector2 SELECTED_JEWEL_NOTIF_POS = new Vector2(-47, -7);
	private static readonly Vector2 SELECTED_JEWEL_NOTIF_SCALE = new Vector2(0.3f, 0.31f);

	private static readonly WELRERENColorInPalette SELECTED_ICON_TEXT_COLOR
		= new WELRERENColorInPalette(WELRERENColorType.Miscellaneous,
			WELRERENIndexInPalette._6);

	/// <summary>
	/// Sprite names are looked up by the serialized button type. A type with no entry here makes
	/// the indexer throw KeyNotFoundException when the icon is set up.
	/// </summary>
	private static Dictionary<BottomNavHudButtonType, string> _bottomHudButtonTypeToSelectedIconSpriteNameMap =
		new Dictionary<BottomNavHudButtonType, string>()
		{
			{ BottomNavHudButtonType.Store, "Store_select" },
			{ BottomNavHudButtonType.Quests, "Quest_select" },
			{ BottomNavHudButtonType.Home, "Home_select" },
			{ BottomNavHudButtonType.Leaderboard, "WordRush_select" },
			{ BottomNavHudButtonType.Friends, "Friends_select" },
			{ BottomNavHudButtonType.NewLeaderbord, "TicketMania_select" }

		};
	private static Dictionary<BottomNavHudButtonType, string> _bottomHudButtonTypeToUnselectedIconSpriteNameMap =
		new Dictionary<BottomNavHudButtonType, string>()
		{
			{ BottomNavHudButtonType.Store, "Store_unselect" },
			{ BottomNavHudButtonType.Quests, "Quest_unselect" },
			{ BottomNavHudButtonType.Home, "Home_unselect" },
			{BottomNavHudButtonType.Leaderboard, "WordRush_unselect"},
			{ BottomNavHudButtonType.Friends, "Friends_unselect" },
			{ BottomNavHudButtonType.NewLeaderbord, "TicketMania_unselect" }

		};

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] protected BottomNavHudButtonType _bottomNavHudButtonType;
	[SerializeField] private WELRERENImage _icon;
	[SerializeField] protected WELRERENText _iconText;
	[SerializeField] private GameObject _selectedObj;
	[SerializeField] private RectTransform _iconRt;
	[SerializeField] private RectTransform _iconTextRt;
	[SerializeField] private JewelNotif _jewelNotif;
	[SerializeField] private Button _button;

	private Canvas _canvas;
	private GraphicRaycaster _graphicRaycaster;
	/// <summary>
	/// Holds the current icon tween so the next state change can kill it before starting its own.
	/// </summary>
	private Sequence _iconAnimationTweenSequence;

	/// <summary>
	/// Cached in Awake. Both Setup*Icon methods use it, so neither state may be applied before
	/// Awake has run.
	/// </summary>
	private RectTransform _jewelNotifRt;
	
	public Action OnIncomingAlert;     //Used to handle quest slider animation
	
	private void DoOnIncomingAlert()
	{
		OnIncomingAlert?.Invoke();
	}

	protected virtual void Awake()
	{
		_jewelNotifRt = _jewelNotif.GetComponent<RectTransform>();
	}

	public void SetSelectedState()
	{
		// The Button is disabled while the tab is selected, so tapping the current tab again does
		// nothing. SetUnselectedState turns it back on.
		_selectedObj.SetActive(true);
		SetupSelectedIcon();
		_button.enabled = false;
	}

	private void SetupSelectedIcon()
	{
		// The selected sprite is swapped at once. The label is restyled later, by a callback
		// inside the animation.
		_icon.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(_bottomHudButtonTypeToSelectedIconSpriteNameMap[_bottomNavHudButtonType], true);
		_iconRt.anchoredPosition = SELECTED_ICON_POS;
		_jewelNotifRt.anchoredPosition = SELECTED_JEWEL_NOTIF_POS;
		_jewelNotifRt.localScale = SELECTED_JEWEL_NOTIF_SCALE;

		PlaySelectionAnimation();
	}

	private void SetupSelectedText()
	{
		_iconText.textStyle = WELRERENTextStyle.Bold;
		_iconText.themedColor = SELECTED_ICON_TEXT_COLOR;
		_iconText.OnThemedSetup();
	}

	private void PlaySelectionAnimation()
	{
		// Killing the running sequence stops its pending callbacks too. Without this, a quick
		// unselect followed by a select could still fire the unselected sprite or text callback
		// after the selected state had been applied.
		if (_iconAnimationTweenSequence != null)
		{
			_iconAnimationTweenSequence.Kill();
			_iconAnimationTweenSequence = null;
		}

		_iconAnimationTweenSequence = DOTween.Sequence();
		// Timeline: the icon grows to the 75/64 peak during 0–0.18s, then eases out to 70/64 by
		// 0.38s. The label turns bold and coloured at 0.15s, and _icon's own transform is set to
		// the final scale at 0.2s.
		_iconAnimationTweenSequence.Insert(0f, _iconRt.DOScale(SELECTED_ICON_SCALE_MIDDLE, 0.18f));
		_iconAnimationTweenSequence.Insert(0.18f, _iconRt.DOScale(SELECTED_ICON_SCALE, 0.2f).SetEase(Ease.OutCubic));
		_iconAnimationTweenSequence.InsertCallback(0.2f, () =>	_icon.transform.localScale = SELECTED_ICON_SCALE);
		_iconAnimationTweenSequence.InsertCallback(0.15f, () => { SetupSelectedText(); });
	}

	public void SetUnselectedState()
	{
		// The label is restyled here straight away and again by the 0.15s callback in
		// PlayUnSelectionAnimation. Both set the same values.
		_selectedObj.SetActive(false);
		SetupUnselectedIcon();
		SetupUnselectedText();
		_button.enabled = true;
		// Every unselect notifies OnIncomingAlert listeners. This includes the calls
		// LeaderboardBottomNavHudButton makes during Awake and OnEnable.
		DoOnIncomingAlert();
	}

	private void SetupUnselectedIcon()
	{
		_iconRt.anchoredPosition = UNSELECTED_ICON_POS;
		_jewelNotifRt.anchoredPosition = UNSELECTED_JEWEL_NOTIF_POS;
		_jewelNotifRt.localScale = UNSELECTED_JEWEL_NOTIF_SCALE;

		PlayUnSelectionAnimation();
	}

	private void SetupUnselectedText()
	{
		_iconText.textStyle = WELRERENTextStyle.Regular;
		_iconText.themedColor = UNSELECTED_ICON_TEXT_COLOR;
		_iconText.OnThemedSetup();
	}

	private void PlayUnSelectionAnimation()
	{
		if (_iconAnimationTweenSequence != null)
		{
			_iconAnimationTweenSequence.Kill();
			_iconAnimationTweenSequence = null;
		}

		_iconAnimationTweenSequence = DOTween.Sequence();
		// The icon shrinks to 50/64 over 0.2s. The unselected sprite and label style are applied
		// at 0.15s, close to the end of the shrink.
		_iconAnimationTweenSequence.Insert(0f, _iconRt.DOScale(UNSELECTED_ICON_SCALE, 0.2f));
		_iconAnimationTweenSequence.InsertCallback(0.15f, () => { _icon.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(_bottomHudButtonTypeToUnselectedIconSpriteNameMap[_bottomNavHudButtonType], true); });
		_iconAnimationTweenSequence.InsertCallback(0.15f, () => { SetupUnselectedText(); });
	}

	public void HighlightTab()
	{
		// Returns early when either component already exists, so calling it twice adds no second
		// Canvas.
		if (_canvas != null || _graphicRaycaster != null) return;

		gameObject.SetActive(false);
		_canvas = gameObject.AddComponent<Canvas>();
		_graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
		gameObject.SetActive(true);
		// overrideSorting with sortingOrder 1 draws this tab above UI on the parent canvas at
		// order 0. The added GraphicRaycaster lets the tab keep receiving clicks on its own
		// canvas.
		_canvas.overrideSorting = true;
		_canvas.sortingOrder = 1;
	}

	public void RemoveHighlightFromTab()
	{
		// Relies on Unity's overloaded null check, under which a destroyed component compares
		// equal to null, because the fields are not cleared after Destroy.
		if (_canvas == null || _graphicRaycaster == null) return;
        
		gameObject.SetActive(false);
		Destroy(_graphicRaycaster);
		Destroy(_canvas);
		gameObject.SetActive(true);
	}

	public void ShowJewelNotif(JewelNotifType jewelNotifType, String notifText = "")
	{
        _jewelNotif.Show(jewelNotifType, notifText);
	}

	public void HideJewelNotif()
	{
        _jewelNotif.Hide();
        
	}

	public void ResetButton()
	{
		RemoveHighlightFromTab();
		_jewelNotif.Hide();
		// Assigning null drops all subscribers at once, not just one handler.
		OnIncomingAlert = null;
	}
}
