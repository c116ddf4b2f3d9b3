/*
 * Shows an exit confirmation that loads its art and profile images, then either returns the player
 * to the game or sends the Android app to the background. _showOutroAnimation selects whether
 * closing plays the base outro or skips it; PostShow and the back button set it to true, and the
 * quit path sets it to false just before closing.
 */
using ZallaVan;
using WELREREN;
using WellaLor;
using UnityEngine;

public class QuitGamePopupNew : BaseDealsAndSalesPopup
{
    [SerializeField] private WELRERENImage artImage;
    [SerializeField] private WELRERENImage profileImage1;
    [SerializeField] private WELRERENImage profileImage2;
    [SerializeField] private WELRERENImage profileImage3;
    [SerializeField] private WELRERENImage profileImage4;
    [SerializeField] private AssetBundleReference<Sprite> artImageBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> profileImage1BundleReference;
    [SerializeField] private AssetBundleReference<Sprite> profileImage2BundleReference;
    [SerializeField] private AssetBundleReference<Sprite> profileImage3BundleReference;
    [SerializeField] private AssetBundleReference<Sprite> profileImage4BundleReference;
    /// <summary>
    /// Read by OutroAnimation; false skips the outro so the popup hides at once.
    /// </summary>
    private bool _showOutroAnimation;
    private readonly float TIME_DURATION_TO_QUIT_APPLICATION = 0.5f;
    private readonly string METHOD_NAME = "moveTaskToBack";

    public override BaseScreen Initialize(params object[] parameters)
    {
        trackO = "exit_confirm";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        SetupUI();
        // Setting to true as the user is closing the screen from the button.
        _showOutroAnimation = true;
        Track.TrackCounter("dialog", "", "", "exit_confirm", "view", "", "", "", "");
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        if (_showOutroAnimation)
        {
            base.OutroAnimation(outroCallback);
        }
        else
        {
            // Skipping the animation still invokes the callback so the close sequence completes.
            outroCallback?.Invoke();
        }
    }

    private void SetupUI()
    {
        artImage.sprite = artImageBundleReference.GetAsset();
        profileImage1.sprite = profileImage1BundleReference.GetAsset();
        profileImage2.sprite = profileImage2BundleReference.GetAsset();
        profileImage3.sprite = profileImage3BundleReference.GetAsset();
        profileImage4.sprite = profileImage4BundleReference.GetAsset();
    }

    public void BackToGameButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "exit_confirm", "close", "", "", "", "");
        _showOutroAnimation = true;
        HardwareBackButtonPressed(); 
    }

    public void CloseAnyWayButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("dialog", "", "", "exit_confirm", "end", "", "", "", "");
        // The quit is delayed by half a second via Invoke, which calls the method by name.
        Invoke(nameof(CustomApplicationQuit), TIME_DURATION_TO_QUIT_APPLICATION);
    }

    
    void CustomApplicationQuit()
    {
        // Set before closing so the popup hides without its outro.
        _showOutroAnimation = false;
        HardwareBackButtonPressed();
        // Calls Android's Activity.moveTaskToBack(true) on the current Unity activity, which moves
        // the app's task to the background rather than ending the process.
        using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>(METHOD_NAME, true);
        }
    }
}
