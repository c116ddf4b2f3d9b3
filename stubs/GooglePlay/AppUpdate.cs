// Stand-in for Google Play In-App Updates (Google Play Unity plugins, com.google.play.appupdate). The store answers
// that no update is available: the info request succeeds with no update under way (status Unknown), and starting or
// completing an update fails.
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
            operation.SetResult(new AppUpdateInfo(AppUpdateStatus.Unknown));
            return operation;
        }

        /// <summary>There is no update to start: the request is done at once with ErrorUpdateUnavailable.</summary>
        public AppUpdateRequest StartUpdate(AppUpdateInfo appUpdateInfo, AppUpdateOptions appUpdateOptions)
        {
            return new AppUpdateRequest { IsDone = true, Error = AppUpdateErrorCode.ErrorUpdateUnavailable };
        }

        /// <summary>No update was downloaded, so there is nothing to install: fails with ErrorDownloadNotPresent.</summary>
        public PlayAsyncOperation<VoidResult, AppUpdateErrorCode> CompleteUpdate()
        {
            var operation = new StoreOperation<VoidResult>();
            operation.SetError(AppUpdateErrorCode.ErrorDownloadNotPresent);
            return operation;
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
