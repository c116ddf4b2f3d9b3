// Stand-in for Google Play In-App Updates (Google Play Unity plugins, com.google.play.appupdate). The store answers
// that no update is available: the info request succeeds with no update under way (status Unknown), and starting or
// completing an update fails. Only a test's own call to AppUpdateTestHooks.SetUpdateStatus sets the status the info
// request answers; with Downloaded, completing the update succeeds.
using Google.Play.Common;
using Google.Play.Common.Internal;
using UnityEngine;

namespace Google.Play.AppUpdate
{
    public enum AppUpdateErrorCode
    {
        NoError = 0,
        ErrorUpdateUnavailable = -5,
        ErrorDownloadNotPresent = -7,
    }

    public enum AppUpdateStatus
    {
        Unknown = 0,
        Downloading = 2,
        Downloaded = 11,
    }

    public class AppUpdateInfo
    {
        internal AppUpdateInfo(AppUpdateStatus appUpdateStatus)
        {
            AppUpdateStatus = appUpdateStatus;
        }

        public AppUpdateStatus AppUpdateStatus { get; }
    }

    public class AppUpdateOptions
    {
        private AppUpdateOptions()
        {
        }

        public static AppUpdateOptions FlexibleAppUpdateOptions(bool allowAssetPackDeletion = false)
        {
            return new AppUpdateOptions();
        }

        public static AppUpdateOptions ImmediateAppUpdateOptions(bool allowAssetPackDeletion = false)
        {
            return new AppUpdateOptions();
        }
    }

    /// <summary>A started update; yield it in a coroutine to wait until it is done.</summary>
    public class AppUpdateRequest : CustomYieldInstruction
    {
        public bool IsDone { get; internal set; }

        public AppUpdateErrorCode Error { get; internal set; }

        public AppUpdateStatus Status { get; internal set; }

        public override bool keepWaiting
        {
            get { return !IsDone; }
        }
    }

    public class AppUpdateManager
    {
        public PlayAsyncOperation<AppUpdateInfo, AppUpdateErrorCode> GetAppUpdateInfo()
        {
            var operation = new StoreOperation<AppUpdateInfo>();
            operation.SetResult(new AppUpdateInfo(AppUpdateTestHooks.Status));
            return operation;
        }

        /// <summary>There is no update to start: the request is done at once with ErrorUpdateUnavailable.</summary>
        public AppUpdateRequest StartUpdate(AppUpdateInfo appUpdateInfo, AppUpdateOptions appUpdateOptions)
        {
            return new AppUpdateRequest { IsDone = true, Error = AppUpdateErrorCode.ErrorUpdateUnavailable };
        }

        /// <summary>Installs a downloaded update (succeeds); with none downloaded, fails with ErrorDownloadNotPresent.</summary>
        public PlayAsyncOperation<VoidResult, AppUpdateErrorCode> CompleteUpdate()
        {
            var operation = new StoreOperation<VoidResult>();
            if (AppUpdateTestHooks.Status == AppUpdateStatus.Downloaded)
                operation.SetResult(new VoidResult());
            else
                operation.SetError(AppUpdateErrorCode.ErrorDownloadNotPresent);
            return operation;
        }
    }

    /// <summary>For tests only: the app-update stand-in answers no update unless a test sets its status here.</summary>
    public static class AppUpdateTestHooks
    {
        internal static AppUpdateStatus Status { get; private set; }

        /// <summary>Sets the update status the store answers from now on (Unknown: no update).</summary>
        public static void SetUpdateStatus(AppUpdateStatus status)
        {
            Status = status;
        }
    }

    /// <summary>
    /// The operations this stand-in hands out. (The game's own AppUpdateAsyncOperation lives in the game assembly,
    /// which the stand-ins cannot reference; this one judges success the same way.)
    /// </summary>
    internal class StoreOperation<TResult> : PlayAsyncOperationImpl<TResult, AppUpdateErrorCode>
    {
        public override bool IsSuccessful
        {
            get { return IsDone && Error == AppUpdateErrorCode.NoError; }
        }
    }
}
