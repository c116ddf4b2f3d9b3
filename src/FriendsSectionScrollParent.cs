/*
 * Forwards every size change of this RectTransform to the subscribers of the static
 * OnRectTransformChanged action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class FriendsSectionScrollParent : MonoBehaviour
{
	public static Action OnRectTransformChanged;

	private static void RaiseOnRectTransformChanged()
	{
		OnRectTransformChanged?.Invoke();
	}

	private void OnRectTransformDimensionsChange()
	{
		RaiseOnRectTransformChanged();
	}
}
