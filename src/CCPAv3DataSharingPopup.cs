/*
 * Slide-up popup shown after the user rejects data-sharing consent. A static check decides whether
 * the popup is due, and showing it sets the flag that makes that check return false afterward.
 */
using System;
using DG.Tweening;
using WellaLor;
using common_infra.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CCPAv3DataSharingPopup : PopupScreen
{
	[SerializeField]
	private Image blackOverlay;

	[SerializeField]
	private RectTransform panel;

	public static bool CheckPopupRequirements()
	{
		if (UserWrapper.Instance == null || Game.GameInstance == null)
		{
			return false;
		}
		if (PSPrivacyHelper.Instance.ConsentStatus == PSPrivacyHelper.ConsentType.Rejected && !Game.GameInstance.CcpaOptOutDialogSeen)
		{
			return true;
		}
		return false;
	}

	public override void IntroAnimation()
	{
		AnimationManager.instance.AnimateSlideupPopupNew(panel, blackOverlay);
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// The outro callback runs only when the closing tween completes.
		AnimationManager.instance.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
	}

	public override void PostShow()
	{
		Game.GameInstance.CcpaOptOutDialogSeen = true;
	}
}
