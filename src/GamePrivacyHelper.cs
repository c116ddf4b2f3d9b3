/*
 * Game-specific privacy and consent logic layered on the engine's base privacy helper. It decides
 * whether the privacy popup must be shown, reduces the country to US or other, and records
 * tracking counters as the user picks a country and an age range and then accepts. Account locking
 * comes only from a pending data deletion request, and the delete-or-cancel popup is shown or
 * hidden to match. The base class's custom file hooks read and write a JSON text file. Initialize
 * hooks resume to recheck status at most hourly, and login completion to send an auto-cancel
 * deletion message to a native plugin.
 */
using System;
using com.playsimple.engine;
using common_infra.Unity;

public class GamePrivacyHelper : PSPrivacyHelper{
  private const string CCPA_FILE_NAME = "ccpa_v3.json";

  /// <summary>
  /// True only while a deletion is requested and the current timestamp is still before
  /// DataDeletionTime. Once that time passes, the cancel option is no longer offered.
  /// </summary>
  public bool ShouldCancelDeletionOptionBeShown =>
    ConsentStatus == ConsentType.RequestedDelete && PSUtil.GetCurrentTimestamp() < DataDeletionTime;

	
  /// <summary>
  /// Last age bucket tracked by UpdateAgeRange; it is static, so it is shared across instances.
  /// </summary>
  static string trackAge = "";

  private static GamePrivacyHelper _instance;

  /// <summary>
  /// Lazily created with new on first access.
  /// </summary>
  public static GamePrivacyHelper Instance{
    get{
      if (_instance == null){
        _instance = new GamePrivacyHelper();
      }

      return _instance;
    }
  }

  /// <summary>
  /// Compares the exact type, so a subclass of PrivacyPolicyPopupNew does not count.
  /// HidePrivacyPolicy uses `is`, which does match subclasses.
  /// </summary>
  private static bool IsPrivacyPolicyPopupOpen{
    get{
      var currentScreen = PSScreenManager.GetTopMostBaseScreen();

      if (currentScreen != null){
        return currentScreen.GetType() == typeof(PrivacyPolicyPopupNew);
      }

      return false;
    }
  }

  /// <summary>
  /// Calling this again would subscribe the two handlers a second time.
  /// </summary>
  public override void Initialize(Action userAcceptedPrivacyPolicy = null, Action userRaisedDeletionRequest = null,
    Action userCancelledDeletionRequest = null){
    base.Initialize(userAcceptedPrivacyPolicy, userRaisedDeletionRequest, userCancelledDeletionRequest);
    PSAppLifecycleEvents.OnApplicationResumed += OnApplicationResumed;
    PSEngineEvents.onLoginFlowComplete += PerformAutoCancelDataDeletionRequest;
  }

  /// <summary>
  /// Only two cases act: the popup is on top while the account is unlocked, so it is hidden, or the
  /// account is locked while the popup is not on top, so it is shown. Repeated calls therefore
  /// never stack popups.
  /// </summary>
  public override void HandleLockedScreen(){
    //Closing Delete Prompt screen if account gets unlocked
    if (PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup)) && !PSPrivacyHelper.Instance.IsAccountLocked()){
      (PSScreenManager.GetTopMostBaseScreen() as CCPAv3DeleteOrCancelPopup)?.CheckHide();
    } else if (PSPrivacyHelper.Instance.IsAccountLocked() && !PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup))){
      PSScreenManager.ShowPopup<CCPAv3DeleteOrCancelPopup>(ShouldCancelDeletionOptionBeShown, DataDeletionTime);
    }
  }

  public override void HidePrivacyPolicy(){
    var topMostScreen = PSScreenManager.GetTopMostBaseScreen();
    if (topMostScreen != null && topMostScreen is PrivacyPolicyPopupNew){
      topMostScreen.CheckHide();
    }
  }

  /// <summary>
  /// Returns true only when it opens the popup. If the policy is accepted or not required it
  /// returns false, and if the popup is already open it returns false so no second copy is shown.
  /// </summary>
  public override bool RecheckAndTriggerPrivacyPolicy(){
    if (IsCurrentPrivacyAccepted() || !IsPrivacyAcceptanceRequired()){
      if (String.IsNullOrEmpty(ConsentStatus.ToString())){
        RaiseUserAcceptedPrivacyPolicy(true);
      }

      return false;
    } else if (!IsPrivacyPolicyPopupOpen){
      // Any non-empty code other than COUNTRY_US, for example "DE", becomes COUNTRY_OTHER. A null
      // or empty code passes unchanged and is tracked as gdpr.
      var country = GetCountry();
      if (!String.IsNullOrEmpty(country)){
        if (!country.Equals(COUNTRY_US)){
          country = COUNTRY_OTHER;
        }
      }

      TriggerPrivacyPolicyScreen(country);
      return true;
    }

    return false;
  }

  /// <summary>
  /// The same decision as RecheckAndTriggerPrivacyPolicy without showing anything: true means the
  /// popup should be opened.
  /// </summary>
  public override bool RecheckPrivacyPolicy(){
    if (IsCurrentPrivacyAccepted() || !IsPrivacyAcceptanceRequired()){
      if (String.IsNullOrEmpty(ConsentStatus.ToString())){
        RaiseUserAcceptedPrivacyPolicy(true);
      }

      return false;
    } else if (!IsPrivacyPolicyPopupOpen){
      return true;
    }

    return false;
  }

  private static void TriggerPrivacyPolicyScreen(string country){
    if (String.Equals(country, COUNTRY_US)){
      Track.TrackCounter("dialog", "", "", "ccpa", "view");
    } else{
      Track.TrackCounter("dialog", "", "", "gdpr", "view");
    }

    PSScreenManager.ShowPopup<PrivacyPolicyPopupNew>();
  }

  /// <summary>
  /// Compares with a strict less-than. A resume exactly SECONDS_IN_AN_HOUR after the last check
  /// does not trigger a check; one second later does.
  /// </summary>
  private void OnApplicationResumed(){
    if (LastStatusCheckTimestamp + Constants.SECONDS_IN_AN_HOUR < PSUtil.GetCurrentTimestamp()){
      PerformStatusCheck();
    }
  }

  protected override string LoadCustomFile(){
    return PSUtil.LoadTextFromFile(CCPA_FILE_NAME);
  }

  protected override void WriteToCustomFile(JSONObject obj){
    PSUtil.WriteTextToFile(CCPA_FILE_NAME, obj.Print());
  }

  /// <summary>
  /// Reads the "cc" field and stores the country. It tracks the next dialog view, the age question
  /// for US and gdpr otherwise, and raises acceptance for every country.
  /// </summary>
  public override void UpdateCountry(JSONObject j){
    string country = j.GetField("cc").str;
    Track.TrackCounter("dialog", "", "", "ask_country", country);
    UserWrapper.Instance.UpdateCountry(country);
    if (country.Equals(COUNTRY_US)){
      Track.TrackCounter("dialog", "", "", "ask_age", "view");
    } else{
      Track.TrackCounter("dialog", "", "", "gdpr", "view");
    }

    RaiseUserAcceptedPrivacyPolicy(true);
  }

  /// <summary>
  /// Buckets on cmin alone: "0" maps to 12, "13" to 13 and any other value to 16. cmax is only
  /// forwarded. For example, cmin "13" tracks ask_age 13 and ccpa_13 view and raises no acceptance.
  /// </summary>
  public override void UpdateAgeRange(JSONObject j){
    var cmin = j.GetField("cmin").str;
    var cmax = j.GetField("cmax").str;
    if (cmin == "0"){
      trackAge = "12";
    } else if (cmin == "13"){
      trackAge = "13";
    } else{
      trackAge = "16";
    }
    Track.TrackCounter("dialog", "", "", "ask_age", trackAge);
    UserWrapper.Instance.UpdateAgeRange(cmin, cmax);
    Track.TrackCounter("dialog", "", "", "ccpa_" + trackAge, "view");

    // Ad Tracking popup will be shown for CCPA for 16+ age
    if (trackAge == "16"){
      RaiseUserAcceptedPrivacyPolicy(true);
    }
  }

  /// <summary>
  /// The device country is preferred, and the chosen country is the fallback when it is empty.
  /// </summary>
  public override void AcceptPrivacyPolicy(){
    var country = PSUtil.GetCountry();
    if (String.IsNullOrEmpty(country)){
      country = UserWrapper.Instance.ChosenCountry;
    }
    if (country.Equals(COUNTRY_US)){
      Track.TrackCounter("dialog", "", "", "ccpa", "accept");
    } else{
      Track.TrackCounter("dialog", "", "", "gdpr", "accept");
    }

    RaiseUserAcceptedPrivacyPolicy(true);
  }

  /// <summary>
  /// Blocking gameplay and account locking both reduce to whether a data deletion has been
  /// requested.
  /// </summary>
  public override bool BlockGameplay(){
    if (IsDataDeletionRequested()){
      return true;
    }

    return false;
  }

  public override bool IsAccountLocked(){
    return BlockGameplay();
  }

  /// <summary>
  /// Requires an unlocked account and an accepted version string of exactly "1".
  /// </summary>
  public override bool IsCurrentPrivacyAccepted(){
    return !IsAccountLocked() && _privacyPolicyAcceptedVersion == "1";
  }

  /// <summary>
  /// Static to match the login event signature. It builds a JSON message with route, action, the
  /// user's sync id and gid, then makes a static call into an Android Java class; the using block
  /// disposes that class reference.
  /// </summary>
  static void PerformAutoCancelDataDeletionRequest(params object[] args){
    JSONObject fData = new JSONObject();
    fData.AddField("route", "data_privacy");
    fData.AddField("action", "checkAndSendCancelDeletionRequestOnLogin");
    fData.AddField("refId", UserWrapper.Instance.SyncId);
    fData.AddField("gid", "20");
    using (UnityEngine.AndroidJavaClass javaPluginClass = new UnityEngine.AndroidJavaClass("in.playsimple.common.flutter.FlutterBridge")){
      javaPluginClass.CallStatic("sendDataToFlutterModule", fData.Print(false), false);
    }
  }
}
