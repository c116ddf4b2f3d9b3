/// <summary>
/// Popup that asks the player to upgrade the app: it shows a fixed message, sends view and click
/// events tagged with the build's version code, opens the store page, and cannot be dismissed with
/// the back key.
/// </summary>
public class ForceUpgradePopup : WellaLor.PopupScreen
{
    [UnityEngine.SerializeField] private WELREREN.WELRERENText description = null;

    private const string DESCRIPTION_TEXT = "Please upgrade the app from Google Play.";
    /// <summary>
    /// Holds -1 until PostShow reads the version code, so any tracking sent before then reports -1.
    /// </summary>
    private int _currentBuildVersionNumber = -1;

    public override void PostShow()
    {
        _currentBuildVersionNumber = Util.GetVersionCode();
        description.text = DESCRIPTION_TEXT;
        SendTracking("view");
    }

    public void UpgradeButtonClicked()
    {
        SendTracking("click");
        RedirectToStore();
    }

    private void RedirectToStore()
    {
        UnityEngine.Application.OpenURL("market://details?id=in.obsario.wordbingo");
    }

    private void SendTracking(string track_p = "")
    {
        Track.TrackCounter("force_upgrade", track_p, "", _currentBuildVersionNumber.ToString(), "", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {
       //Overridden to insure that back button does not exit the force upgrade popup
    }
}
