/*
 * Routes string messages from the native layer to game systems. Initialize subscribes to the
 * engine's all-entities-synced and resume events, then registers each handler method under the
 * string name the native side sends. Remote notification payloads build up in notifData, along
 * with lines left in files on disk. They are only forwarded once the synced event has marked the
 * app as loaded, and the receiver gets ResetData so it can clear the buffer. Local notification
 * clicks are handled at once or stored, depending on the same loaded flag.
 */
using System;
using System.Collections.Generic;
using common_infra.Unity;
using UnityEngine;

public class GameNativeCallbackHandler : NativeCallbackHandler{
  private static GameNativeCallbackHandler _instance;

  public static GameNativeCallbackHandler Instance{
    get => _instance;
    set => _instance = value;
  }

  public override void Awake(){
    base.Awake();
  }

  /// <summary>
  /// Initialize must run for any callback to arrive. The two event subscriptions are undone in
  /// OnDestroy, and a second Initialize call would add duplicate handlers that OnDestroy removes
  /// only once.
  /// </summary>
  public override void Initialize(){
    PSEngineEvents.onAllEntitiesSynced += MarkAppAsLoaded;
    PSAppLifecycleEvents.OnApplicationResumed += ProcessPendingNotifCallbacks;
    
    SubscribeToCallbacks();
  }

  private void SubscribeToCallbacks(){
    // Each string is the key the native side must send to reach the paired method, so changing a
    // string stops delivery to that method.
    RegisterForNativeCallback("InternetConnectivityChangeDetected", InternetConnectivityChangeDetected);
    RegisterForNativeCallback("NotifDataReceiver", NotifDataReceiver);
    RegisterForNativeCallback("LocalNotifDataReceiver", LocalNotifDataReceiver);
    RegisterForNativeCallback("ProfilePicChosen", ProfilePicChosen);
    RegisterForNativeCallback("UpdateUserConsent", UpdateUserConsent);
    RegisterForNativeCallback("SaveMatchMakingData", SaveMatchMakingData);
    RegisterForNativeCallback("SaveContactsData", SaveContactsData);
    RegisterForNativeCallback("SetLocalNotificationData", SetLocalNotificationData);
    RegisterForNativeCallback("HandleDynamicLinkReceivedFromIntent", HandleDynamicLinkReceivedFromIntent);
    RegisterForNativeCallback("CapturePrivacyPolicyEvents", CapturePrivacyPolicyEvents);
    RegisterForNativeCallback("TriggerLocalNotifsAndDismiss", TriggerLocalNotifsAndDismiss);
    RegisterForNativeCallback("SendTracking", SendTracking);
  }

  /// <summary>
  /// The filename is not used: only a success signal is raised, and only while an ImageDownloader
  /// instance exists.
  /// </summary>
  public void ProfilePicChosen(string filename){
    if (ImageDownloader.instance != null){
      ProfilesScroll.RaiseOnSuccessfulProfilePicChosen(true);
    }
  }

  public void InternetConnectivityChangeDetected(string param){
    GameEvents.RaiseOnNetworkChangeDetected(param);
  }

  /// <summary>
  /// Set by MarkAppAsLoaded and never reset in this class; it gates forwarding of notification
  /// data.
  /// </summary>
  bool appLoaded = false;

  /// <summary>
  /// Pending remote notification payloads stay here until the receiver invokes ResetData. While the
  /// app is not loaded, entries keep accumulating across calls.
  /// </summary>
  List<string> notifData = new List<string>();

  /// <summary>
  /// Disk lines are loaded first, so they come before the new payload: one stored line plus data
  /// gives [line, data]. Before loading nothing is sent; the buffer is flushed by a later call or
  /// by ProcessPendingNotifCallbacks.
  /// </summary>
  public void NotifDataReceiver(string data){
    LoadSilentDataReceived();
    notifData.Add(data);
    if (appLoaded){
      FirebaseNotificationInitializer.RaiseOnNotifDataReceived(notifData, ResetData);
    }
  }
  
  /// <summary>
  /// Before the app is loaded, this data is neither handled nor kept, unlike
  /// SetLocalNotificationData, which stores it.
  /// </summary>
  public void LocalNotifDataReceiver(string data){
    if (appLoaded){
      LocalNotifs.Instance.HandleLocalNotifFromNative(data);
    }
  }

  /// <summary>
  /// Passed as a callback so the receiver decides when to clear; without clearing, the same entries
  /// would be sent again.
  /// </summary>
  private void ResetData(){
    notifData.Clear();
  }

  /// <summary>
  /// Checks two files, one under the directory saved in the INTERNAL_PATH preference and one under
  /// persistentDataPath. Each line becomes a buffer entry, and each file is deleted after reading
  /// so its lines are added only once.
  /// </summary>
  private void LoadSilentDataReceived(){
    if (PlayerPrefs.HasKey("INTERNAL_PATH")){
      var pathToSilentInfo = PlayerPrefs.GetString("INTERNAL_PATH") + "/firebaseInfo.dat";
      if (System.IO.File.Exists(pathToSilentInfo)){
        var fileReader = new System.IO.StreamReader(pathToSilentInfo);
        while (!fileReader.EndOfStream){
          var line = fileReader.ReadLine();
          notifData.Add(line);
        }
        fileReader.Close();
        System.IO.File.Delete(pathToSilentInfo);
      }
    }

    if (System.IO.File.Exists(Application.persistentDataPath + "/firebaseInfo.dat")){
      var fileReader = new System.IO.StreamReader(Application.persistentDataPath + "/firebaseInfo.dat");
      while (!fileReader.EndOfStream){
        var line = fileReader.ReadLine();
        notifData.Add(line);
      }

      fileReader.Close();
      System.IO.File.Delete(Application.persistentDataPath + "/firebaseInfo.dat");
    }
  }

  /// <summary>
  /// The params signature matches the engine event; args are ignored.
  /// </summary>
  private void MarkAppAsLoaded(params object[] args){
    appLoaded = true;
  }

  public void HandleDynamicLinkReceivedFromIntent(string data){
  }

  public void SetLocalNotificationData(string data){
    if (appLoaded){
      LocalNotifs.Instance.HandleNotifClick(data);
    } else{
      LocalNotifs.Instance.StoreLocalNotifClickInfo(data);
    }
  }

  public void SaveContactsData(string contactsData){
    FriendsDataManager.FriendsDataManagerInstance.MakeFriendsList(contactsData);
  }

  public void SaveMatchMakingData(string matchMakingData){
    if (RandomPlayersDataManager.instance != null){
      RandomPlayersDataManager.instance.CreateBestMatchList(matchMakingData);
    }
  }

  /// <summary>
  /// Expects JSON with a "type" field. A missing field or an unknown type is ignored, and the
  /// country and age cases pass the whole object on.
  /// </summary>
  public void CapturePrivacyPolicyEvents(string eventInfo){
    JSONObject j = new JSONObject(eventInfo);
    if(j.HasField("type")){
      string type = j.GetField("type").str;
      if(type.Equals("updateCountry")){
	PSPrivacyHelper.Instance.UpdateCountry(j);
      }else if(type.Equals("updateAgeRange")){
	PSPrivacyHelper.Instance.UpdateAgeRange(j);
      }else if(type.Equals("acceptPrivacyPolicy")){
	PSPrivacyHelper.Instance.AcceptPrivacyPolicy();
      }
    }
  }

  public void TriggerLocalNotifsAndDismiss(string data)
  {
    if (LocalNotificationManager.instance != null)
    {
      LocalNotificationManager.instance.TriggerLocalNotifsAndDismiss(data);
    }
  }

  /// <summary>
  /// Static events keep references to their subscribers, so a destroyed handler would otherwise
  /// still be invoked.
  /// </summary>
  private void OnDestroy(){
    PSEngineEvents.onAllEntitiesSynced -= MarkAppAsLoaded;
    PSAppLifecycleEvents.OnApplicationResumed -= ProcessPendingNotifCallbacks;
  }

  /// <summary>
  /// Runs on resume and sends the buffer whether or not the app is loaded.
  /// </summary>
  public void ProcessPendingNotifCallbacks(){
    FirebaseNotificationInitializer.RaiseOnNotifDataReceived(notifData, ResetData, false);
  }

  public void SendTracking(string trackingData){
    if (Track.instance != null){
      Track.instance.SendTracking(trackingData);
    }
  }

  /// <summary>
  /// Static, so listeners can subscribe without holding a handler instance.
  /// </summary>
  public static Action<bool, string> OnUserImageSelectedFromGallery;
  
  private void RaiseOnUserImageSelectedFromGallery(bool success, string fileName){
    OnUserImageSelectedFromGallery?.Invoke(success, fileName);
  }
  
  /// <summary>
  /// A failure is reported with an empty file name.
  /// </summary>
  public void OnImageSelectionFailure(){
    RaiseOnUserImageSelectedFromGallery(false, "");
  }
  
  public void OnImageSelectionSuccess(string fileName){
    RaiseOnUserImageSelectedFromGallery(true, fileName);
  }
}
