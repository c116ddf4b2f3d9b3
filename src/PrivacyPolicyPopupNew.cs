/*
 * Shows the privacy-policy popup, links its description text to the policy address, and records
 * acceptance. Back presses and tap-outs are ignored.
 */
using common_infra.Unity;
using UnityEngine;

public class PrivacyPolicyPopupNew : BaseSystemPopup
{
    private const string GDPR_PRIVACY_POLICY_URL = "https://studio.example/privacy";

    private enum SCREENS
    {
        COUNTRY_SELECT,
        AGE_SELECT,
        PRIVACY_ACCEPT
    }

    [SerializeField] private TMP_HyperLink privacyAcceptDescriptionText;
    public override void PostShow()
    {
        privacyAcceptDescriptionText.Setup(GDPR_PRIVACY_POLICY_URL);
    }

    /// <summary>
    /// After acceptance is recorded, it signals a completed button action only when the tutorial
    /// gameboard screen is on top.
    /// </summary>
    public void AcceptPrivacyPolicy()
    {
        PSPrivacyHelper.Instance.AcceptPrivacyPolicy();
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFTUEScreen)))
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        }
    }

    private void OnDestroy()
    {
    }

    public override void HardwareBackButtonPressed()
    {
        // Do nothing
    }

    /// <summary>
    /// This override replaces the base experiment gate and tracking, so tapping outside never
    /// closes this popup.
    /// </summary>
    public override void DismissPopup()
    {
        // Do nothing
    }
}
