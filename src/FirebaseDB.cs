/*
 * Manages the Firebase Realtime Database root reference and the data subscriptions that depend on
 * it. As a game data manager, FetchProgress first answers the base class with an empty response,
 * then sets up the reference once Firebase is ready. Initialize hooks entity resets and app resume
 * so multiplayer and chat data are subscribed again. Setup and re-subscription return early while
 * privacy settings block gameplay.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Newtonsoft.Json;
using DG.Tweening;
using UnityEngine.SceneManagement;
using common_infra.Unity;

public class FirebaseDB : BaseMonoGameDataManager
{
    /// <summary>
    /// Static, so the database is configured once per process. Cleared only after a completed
    /// setup.
    /// </summary>
    public static bool initializationNeeded = true;
    static DatabaseReference dbRef;

    public static void InitializeDBRefs()
    {
        // Without a sync id, or while gameplay is blocked, setup is skipped and
        // initializationNeeded stays true, so a later call can retry.
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId) || PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        
        if (initializationNeeded)
        {
            Firebase.FirebaseApp.DefaultInstance.Options.DatabaseUrl = new System.Uri("https://YOUR_FIREBASE_DATABASE.firebaseio.com/");
            dbRef = FirebaseDatabase.DefaultInstance.RootReference;
            // Turns off keeping the root reference synced locally.
            dbRef.KeepSynced(false);
            MultiplayerGameDataManager.instance.subscribeForNewData(null);
            ChatManager.instance.SubscribeForNewData();

            initializationNeeded = false;
        }
    }

    public void ReSubscribeData(params object[] args)
    {
        if(PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        // After an entity reset only multiplayer data is subscribed again. A resume also
        // subscribes chat data.
        MultiplayerGameDataManager.instance.subscribeForNewData(null);
    }

    void RefreshFirebaseDatabaseConnections()
    {
        if(PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        MultiplayerGameDataManager.instance.subscribeForNewData(null);
        ChatManager.instance.SubscribeForNewData();
    }

    public static DatabaseReference getDBRef()
    {
        // Recreates the reference lazily, but only after setup has run. Before setup this returns
        // null.
        if (dbRef == null && !initializationNeeded)
        {
            dbRef = FirebaseDatabase.DefaultInstance.RootReference;
        }
        return dbRef;
    }

    void getNewChatMessages(string chatId, long startTime)
    {
        FirebaseDatabase.DefaultInstance
        .GetReference("chats/" + chatId)
        .OrderByChild("ts").StartAt(startTime)
        .ChildAdded += childAdded;
    }

    public void childAdded(object sender, ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            return;
        }
        DataSnapshot message = args.Snapshot;
        Dictionary<string, object> messageJson = (Dictionary<string, object>)(message.Value);
    }

    public override void Initialize()
    {
        PSEngineEvents.onAllEntitiesReset += ReSubscribeData;
        PSAppLifecycleEvents.OnApplicationResumed += RefreshFirebaseDatabaseConnections;
        base.Initialize();
    }

    public override void FetchProgress()
    {
        // The base class gets its empty response before, and whatever the outcome of, the database
        // setup.
        base.HandleServerResponse(string.Empty);
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            InitializeDBRefs();
        }
    }
}
