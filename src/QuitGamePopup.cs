using UnityEngine;
using TMPro;
using DG.Tweening;
using WellaLor;
using PSofa;
using UnityEngine.UI;
using WELREREN;

public class QuitGamePopup : PopupScreen
{	
	readonly float TIME_DURATION_TO_QUIT_APPLICATION = 0.5f;
	readonly string METHOD_NAME = "moveTaskToBack";
	readonly string ART_IMAGE_NAME = "owl_3";

	[Space][Header("FOR ANIMATION")]
	[SerializeField] private RectTransform panel;
	[SerializeField] private Image backgroundImage;

   [Space][Header("GAMEOBJECT REFERENCES")]
	[SerializeField] private Image artImage;

	private Sprite artSprite;

	#region Virtual functions
	public override void PostShow()
	{
		base.PostShow();

		LoadArtImage();

		Track.TrackCounter("dialog", "", "", "exit_confirm", "view", "", "", "", "");
	}

	private void LoadArtImage()
	{
		artSprite = (Sprite)WordOnAssetLoader.LoadAsset(artSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, ART_IMAGE_NAME, "common");
		artImage.sprite = artSprite;
	}

	public override void IntroAnimation()
	{
		base.IntroAnimation();

		AnimationManager.instance.AnimateSlideupPopupNew(panel, backgroundImage);
	}

	public override void OutroAnimation(System.Action outroCallback)
	{		 
		var sequence = AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundImage);
		sequence.OnKill(() =>
		{
			outroCallback?.Invoke();
		});
	}

	public override void HardwareBackButtonPressed()
	{
	}
	#endregion

	#region Button functions	
	public void BackToGameButtonClicked()
	{
		SoundController.instance.PlayTapSound();
		Track.TrackCounter("dialog", "", "", "exit_confirm", "close", "", "", "", "");
		CheckHide();
	}
	
  	public void CloseAnyWayButtonClicked()
	{
		SoundController.instance.PlayTapSound();
		QuitGame();
	}
	#endregion

	#region Custom functions
	void QuitGame()
	{
		Track.TrackCounter("dialog", "", "", "exit_confirm", "end", "", "", "", "");

		Invoke("CustomApplicationQuit", TIME_DURATION_TO_QUIT_APPLICATION);
	}
	
	void CustomApplicationQuit()
	{
		CheckHide();

	#if UNITY_ANDROID
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call<bool>(METHOD_NAME, true);
		}
	#else
     		Application.Quit();  
	#endif
	}

	private void OnDestroy()
	{
		artImage.sprite = null;
		artSprite = null;
	}
	#endregion
}
