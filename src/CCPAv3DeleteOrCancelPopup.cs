using WellaLor;
using WELREREN;
using common_infra.Unity;
using UnityEngine;

/// <summary>
/// Shown while the account is locked by a data deletion request. It tells when the data will be
/// deleted and, while that is still possible, lets the player cancel the request. The privacy
/// helper hides it when the account is unlocked; the back button does not close it.
/// </summary>
public class CCPAv3DeleteOrCancelPopup : PopupScreen
{
    private const string DELETION_DATE_FORMAT = "dd MMM yyyy";

    [SerializeField] private GameObject _cancelDeletionButton;
    [SerializeField] private WELRERENText _deletionDateText;

    /// <summary>
    /// parameters: whether cancelling is still offered (bool), and the deletion time (long timestamp).
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        bool showCancelDeletion = parameters.Length > 0 && parameters[0] is bool && (bool)parameters[0];
        long dataDeletionTime = parameters.Length > 1 && parameters[1] is long ? (long)parameters[1] : 0;

        if (_cancelDeletionButton != null)
        {
            _cancelDeletionButton.SetActive(showCancelDeletion);
        }
        if (_deletionDateText != null)
        {
            _deletionDateText.text = dataDeletionTime > 0
                ? PSUtil.ConvertTimestampToDateTime(dataDeletionTime).ToString(DELETION_DATE_FORMAT)
                : string.Empty;
        }

        return base.Initialize(parameters);
    }

    public void CancelDeletionButtonClicked()
    {
        if (_cancelDeletionButton != null)
        {
            _cancelDeletionButton.SetActive(false);
        }
        PSPrivacyHelper.TriggerCancelDeletion();
    }

    public override void HardwareBackButtonPressed()
    {
    }
}
