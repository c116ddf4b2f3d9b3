/*
 * Runs Google Play in-app updates for the Android build. Awake publishes the singleton, creates
 * the AppUpdateManager and starts CheckForUpdate, which stores the AppUpdateInfo that both
 * ShowFlexibleUpdate and ShowImmediateUpdate later pass to StartUpdate, so those calls rely on
 * that fetch having succeeded first. A flexible update downloads with a one-time toaster, then
 * installs through StartUpdateInstallation, waiting for a running PlayTurnSequence to finish if a
 * move is under way. Separately, whenever the engine reports all entities read, PlayerPrefs
 * counters for shown popups and the hard update are reset if the cached runtime build bounds or
 * the app's version code have changed.
 */
using Google.Play.AppUpdate;
using Google.Play.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public enum BuildUpdateType
{
    None,
    ImmediateUpdate,
    FlexibleUpdate
}

/// <summary>
/// Build bounds and popup limits; only the element at index 1 of minBuild and maxBuild is read in
/// this file, via RuntimeWrapper.InAppUpdate.
/// </summary>
public struct InAppUpdate
{
    public int[] minBuild;
    public int[] maxBuild;

    public int surfacingCap;
    public int cooldownDays;
}

public class AndroidUpdateManager : MonoBehaviour
{
    public const string DOWNLOAD_TOASTER_TEXT = "Your download is in progress";
    public const string PLAYER_PREF_POPUP_SHOWN_COUNT = "inAppUpdate_shown_count";
    public const string PLAYER_PREF_MIN_BUILD_RUNTIME = "min_build_runtime";
    public const string PLAYER_PREF_MAX_BUILD_RUNTIME = "max_build_runtime";
    public const string PLAYER_PREF_CACHED_BUILD_VAL = "cached_build_value";
    public const string PLAYER_PREF_HARD_UPDATE_SHOWN = "hard_update_shown";

    /// <summary>
    /// Each Awake overwrites this with the newest component.
    /// </summary>
    public static AndroidUpdateManager Instance = null;

    private AppUpdateManager _appUpdateManager;
    /// <summary>
    /// Stays null until CheckForUpdate succeeds.
    /// </summary>
    private AppUpdateInfo _appUpdateInfo;
    private bool _isUpdateInfoOperationCompleted = false;
    /// <summary>
    /// Holds -1 until Awake reads the version code; it is sent as text in every tracking counter.
    /// </summary>
    private int _currentBuildVersionNumber = -1;

    void Awake()
    {
        Instance = this;
        Debug.Log("###:- making instance");

        _appUpdateManager = new AppUpdateManager();
        _currentBuildVersionNumber = Util.GetVersionCode();
        Debug.Log("###:- checking for update coroutine");
        StartCoroutine(CheckForUpdate());
        // The handler reads RuntimeWrapper values, so it runs on this event rather than in Awake.
        PSEngineEvents.onAllEntititesRead += CheckAndResetFlexibleUpdateSurfacingCap;
    }

    private void CheckAndResetFlexibleUpdateSurfacingCap(object[] args)
    {
        // GetInt returns 0 for a missing key, so on a first run the cached build value is 0;
        // against a current version code of, say, 120, that differs and the counters reset.
        int cachedMinBuild = PlayerPrefs.GetInt(PLAYER_PREF_MIN_BUILD_RUNTIME);
        int cachedMaxBuild = PlayerPrefs.GetInt(PLAYER_PREF_MAX_BUILD_RUNTIME);
        int cachedBuildValue = PlayerPrefs.GetInt(PLAYER_PREF_CACHED_BUILD_VAL);
        int currentBuildValue = Util.GetVersionCode();

        // reset cap and hard update shown if the entity or the build has changed
        if (!(cachedMinBuild == RuntimeWrapper.InAppUpdate.minBuild[1] && cachedMaxBuild == RuntimeWrapper.InAppUpdate.maxBuild[1]) 
            || cachedBuildValue != currentBuildValue)
        {
            // Clearing both lets the popups be shown again for the new bounds or the new build.
            PlayerPrefs.SetInt(PLAYER_PREF_POPUP_SHOWN_COUNT, 0);
            PlayerPrefs.SetInt(PLAYER_PREF_HARD_UPDATE_SHOWN, 0);

        }

        // cache the new runtime variables every time this event is thrown
        PlayerPrefs.SetInt(PLAYER_PREF_MIN_BUILD_RUNTIME, RuntimeWrapper.InAppUpdate.minBuild[1]);
        PlayerPrefs.SetInt(PLAYER_PREF_MAX_BUILD_RUNTIME, RuntimeWrapper.InAppUpdate.maxBuild[1]);
        PlayerPrefs.SetInt(PLAYER_PREF_CACHED_BUILD_VAL, currentBuildValue);

        // Persisting here means the next run compares against the values just written, not the
        // older ones.
        PlayerPrefs.Save();
    }

    private IEnumerator CheckForUpdate()
    {
        // Get App Update info.
        PlayAsyncOperation<AppUpdateInfo, AppUpdateErrorCode> appUpdateInfoOperation = _appUpdateManager.GetAppUpdateInfo();
        Debug.Log("###:- checking for appUpdateInfoOperation");
        // Wait until the asynchronous operation completes.
        yield return appUpdateInfoOperation;

        // On failure _appUpdateInfo keeps its previous value and the completion flag stays false.
        if (appUpdateInfoOperation.IsSuccessful)
        {
            _appUpdateInfo = appUpdateInfoOperation.GetResult();
            _isUpdateInfoOperationCompleted = true;

            Debug.Log("###:- app info fetch operation successful");

            // When Play reports an update already downloaded, installation is completed at once
            // without showing any dialog.
            if(_appUpdateInfo.AppUpdateStatus == AppUpdateStatus.Downloaded)
            {
                Debug.Log("###:- installing app");
                StartCoroutine(StartUpdateInstallation());
            }

        }
        else
        {
            PSGameUtil.LoggerError("InAppUpdate", "CheckForUpdate", string.Format("Error in checking update info : {0}", appUpdateInfoOperation.Error));
        }
    }

    public bool IsBuildAvailableForUpdate(BuildUpdateType buildUpdateType)
    {
        return true;
    }

    public void ShowFlexibleUpdate()
    {
        StartCoroutine(StartFlexibleUpdate());
    }

    public IEnumerator StartFlexibleUpdate()
    {
        var currScreen = PSScreenManager.GetTopMostTweenedScreen();
        // The screen's name tags the counter, so a view is logged before Play shows anything.
        Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_flexible_update", "view", "", "", "", "");

        AppUpdateOptions appUpdateOptions = AppUpdateOptions.FlexibleAppUpdateOptions(false);

        Debug.Log("###:- starting flexible update");

        AppUpdateRequest startUpdateRequest = _appUpdateManager.StartUpdate(_appUpdateInfo, appUpdateOptions);
        // The loop polls every frame, so this flag keeps the "update" counter and the toaster to
        // one firing per download.
        bool isDownloadingToasterShown = false;
        while (!startUpdateRequest.IsDone)
        {
            if (startUpdateRequest.Status == AppUpdateStatus.Downloading)
            {
                if (!isDownloadingToasterShown)
                {
                    Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_flexible_update", "update", "", "", "", "");
                    UIController.instance.ShowToaster(DOWNLOAD_TOASTER_TEXT, Toaster.Type.INFO);
                    isDownloadingToasterShown = true;
                }
            }

            yield return null;
        }

        // Any final status other than Downloaded is tracked as failed; the install step below
        // still runs in either case.
        if (startUpdateRequest.Status != AppUpdateStatus.Downloaded)
        {
            Debug.Log("###:- failed flexible update");
            Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_flexible_update", "failed", "", "", "", "");
        }

        // Installing restarts the app, so while a move is animating or PlayTurnSequence is
        // playing, installation waits for the sequence to complete; each call adds one more
        // handler.
        if (IsUserMoveInProgress())
            GameEvents.OnSequenceComplete += InstallUpdatePostMoveComplete;
        else
        {
            Debug.Log("###:- installing update");
            StartCoroutine(StartUpdateInstallation());
        }
    }

    void InstallUpdatePostMoveComplete(string sequence)
    {
        // Completions of other sequences are ignored, leaving the handler subscribed.
        if (sequence.Equals("PlayTurnSequence"))
            StartCoroutine(StartUpdateInstallation());
    }

    bool IsUserMoveInProgress()
    {
        // The cast yields null for any screen that is not a gameboard, which counts as no move in
        // progress.
        var screen = PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen;

        if (screen == null)
            return false;

        return screen.IsWordFormedAnimationInProgress() || ActionSequenceManager.Instance.IsSequenceInPlay("PlayTurnSequence");
    }

    public void ShowImmediateUpdate()
    {
        StartCoroutine(StartImmediateUpdate());
    }

    public IEnumerator StartImmediateUpdate()
    {
        var currScreen = PSScreenManager.GetTopMostTweenedScreen();
        Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_immediate_update", "view", "", "", "", "");

        AppUpdateOptions appUpdateOptions = AppUpdateOptions.ImmediateAppUpdateOptions(false);

        Debug.Log("###:- starting immediate update");

        // An immediate update runs as Play's full-screen flow and the coroutine waits for it to
        // end.
        AppUpdateRequest startUpdateRequest = _appUpdateManager.StartUpdate(_appUpdateInfo, appUpdateOptions);

        // Wait until the asynchronous operation completes.
        yield return startUpdateRequest;

        // Whatever the request's outcome, the steps after the wait log the request's Error, record
        // a close and show ForceUpgradePopupV2.
        Debug.Log("###:- error in immediate update");
        Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_immediate_update", "close", "", "", "", "");
        PSGameUtil.LoggerError("InAppUpdate", "StartImmediateUpdate", string.Format("Error while immediate update : {0}", startUpdateRequest.Error));
        PSScreenManager.ShowPopup<ForceUpgradePopupV2>();
    }

    public IEnumerator StartUpdateInstallation()
    {
        // CompleteUpdate is requested before the view counter is tracked.
        PlayAsyncOperation<VoidResult, AppUpdateErrorCode> appInstallOperation = _appUpdateManager.CompleteUpdate();

        var currScreen = PSScreenManager.GetTopMostTweenedScreen();
        Track.TrackCounter("dialog", currScreen.name, _currentBuildVersionNumber.ToString(), "native_immediate_update", "view", "", "", "", "");

        Debug.Log("###:- app installation coroutine");
        yield return appInstallOperation;
        Debug.Log("###:- app installation successfull");

        // The outcome is checked only after the wait, and only failures are logged with their
        // error code.
        if (!appInstallOperation.IsSuccessful)
        {
            PSGameUtil.LoggerError("InAppUpdate", "StartUpdateInstallation", string.Format("Error in installing update : {0}", appInstallOperation.Error));
        }
    }
}
