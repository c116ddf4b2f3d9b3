/*
 * A forced-upgrade popup that the user cannot dismiss: back does nothing, there is no intro or
 * outro animation, and the one button opens the store listing. It loads its art from asset bundles
 * and logs view and click events tagged with the current version code.
 */
using ZallaVan;
using WellaLor;
using WellaLor.Tracking;
using WELREREN;
using UnityEngine;

public class ForceUpgradePopupV2 : BaseDealsAndSalesPopup {

    [SerializeField] private WELRERENImage[] _cloudImages;
    [SerializeField] private WELRERENImage _owlImage;

    [SerializeField] private AssetBundleReference<Sprite> _cloudAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _owlAssetBundleReference;

    public override void IntroAnimation() { }

    /// <summary>
    /// Stays -1 until PostShow reads the real version code, so tracking sent earlier would report
    /// -1.
    /// </summary>
    private int _currentBuildVersionNumber = -1;

    public override void PostShow() {
        _currentBuildVersionNumber = Util.GetVersionCode();
        
        InitUi();
        SendTracking("view");
    }

    private void InitUi() {
        // Every cloud image gets the same sprite.
        for(int i = 0; i < _cloudImages.Length; i++) {
            _cloudImages[i].sprite = _cloudAssetBundleReference.GetAsset();
        }
        _owlImage.sprite = _owlAssetBundleReference.GetAsset();
    }

    public void UpgradeButtonClicked() {
        SendTracking("click");
        RedirectToStore();
    }

    private void RedirectToStore() {
        Application.OpenURL("market://details?id=in.obsario.wordbingo");
    }

    private void SendTracking(string track_p = "") {
        Track.TrackCounter("force_upgrade", track_p, "", _currentBuildVersionNumber.ToString(), "", "", "", "", "");
    }

    /// <summary>
    /// Left empty so the hardware back button cannot close the popup.
    /// </summary>
    public override void HardwareBackButtonPressed() { }

    /// <summary>
    /// No outro animation: the callback runs at once.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback) {
        outroCallback?.Invoke();
    }
}
