/*
 * Consent popup that, whenever shown, displays the privacy-accept footer with its description text
 * and a hyperlink to the policy URL constant. Country and age choices are packed into small JSON
 * objects and passed to PSPrivacyHelper before the popup moves on or hides. Accepting records
 * consent, signals a button press when a gameboard tutorial screen is on top, and hides. The back
 * button does nothing, so only these handlers close it.
 */
using System;
using UnityEngine;
using TMPro;
using WellaLor;
using common_infra.Unity;
using playsimple.common;
using common_infra.Concurrency;
using common_infra.Events;
using common_infra.Ads;
using common_infra.Persistence;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using DG.Tweening;
using Firebase.DynamicLinks;
using PlaySimple.PSDataModels;
using PlaySimple;

public class PrivacyPolicyPopup : PopupScreen
{
    private const string GDPR_PRIVACY_POLICY_URL = "https://privacy-policy.example/privacy";

    private enum SCREENS
    {
        COUNTRY_SELECT,
        AGE_SELECT,
        PRIVACY_ACCEPT
    }

    [SerializeField]
    private TMP_Text privacyAcceptDescriptionText;
    [SerializeField]
    private GameObject privacyAcceptFooter;

    public static bool CheckPopupRequirements()
    {
        return PSPrivacyHelper.Instance.RecheckPrivacyPolicy();
    }

    public void Init()
    {
        ShowPrivacyPolicy();
    }

    // Home's popup list shows the popup without calling Init.
    public override void PostShow()
    {
        Init();
    }

    private void ShowPrivacyPolicy()
    {
        UpdatePopup(SCREENS.PRIVACY_ACCEPT);
    }

    /// <summary>
    /// All views are hidden first, then the chosen screen's views are enabled. Only PRIVACY_ACCEPT
    /// has a case, so COUNTRY_SELECT or AGE_SELECT leave every view hidden.
    /// </summary>
    private void UpdatePopup(SCREENS screen)
    {
        HideAllViews();

        switch (screen)
        {
            case SCREENS.PRIVACY_ACCEPT:
                privacyAcceptDescriptionText.text = "By clicking ACCEPT, you\n agree to our updated \n <color=#09b261>Privacy policy</color>";
                privacyAcceptFooter.SetActive(true);
                // The footer needs a TMP_HyperLink among its children, otherwise the Setup call
                // throws NullReferenceException.
                TMP_HyperLink privacyPolicyLink = privacyAcceptFooter.GetComponentInChildren<TMP_HyperLink>();
                privacyPolicyLink.Setup(GDPR_PRIVACY_POLICY_URL);
                break;
        }
    }

    private void HideAllViews()
    {
        privacyAcceptFooter.SetActive(false);
    }

    public void SelectCountry(string country)
    {
        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("cc", country);
        PSPrivacyHelper.Instance.UpdateCountry(jsonObj);
        // Only the exact lowercase code "us" leads to the age step; any other value goes straight
        // to acceptance.
        if (country.Equals("us"))
        {
            UpdatePopup(SCREENS.AGE_SELECT);
        }
        else
        {
            UpdatePopup(SCREENS.PRIVACY_ACCEPT);
        }
    }

    public void SelectAge(string ageRange)
    {
        // Expects "min-max", e.g. "16-17" gives cmin "16" and cmax "17". A value without a hyphen
        // makes ages[1] throw IndexOutOfRangeException.
        string[] ages = ageRange.Split(new char[] { '-' });

        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("cmin", ages[0]);
        jsonObj.AddField("cmax", ages[1]);
        PSPrivacyHelper.Instance.UpdateAgeRange(jsonObj);

        // A minimum of exactly "16" hides without asking for acceptance; any other, e.g. "13-15",
        // goes to the accept screen.
        if (ages[0] != "16")
        {
            UpdatePopup(SCREENS.PRIVACY_ACCEPT);
        }
        else
        {
            CheckHide();
        }
    }

    public void AcceptPrivacyPolicy()
    {
        PSPrivacyHelper.Instance.AcceptPrivacyPolicy();

        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFTUEScreen)))
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        }

        CheckHide();
    }

    public override void DoBeforeHide()
    {
        base.DoBeforeHide();
    }

    public override void HardwareBackButtonPressed()
    {

    }
}
