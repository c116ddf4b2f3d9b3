// Stand-in for Google Play In-App Updates (Google Play Unity plugins, com.google.play.appupdate). The store answers
// that no update is available: the info request succeeds with UpdateNotAvailable, and starting or completing an
// update fails.
using Google.Play.Common;
using Google.Play.Common.Internal;
using UnityEngine;

namespace Google.Play.AppUpdate
{
    public enum AppUpdateErrorCode
    {
        NoError = 0,
        NoErrorPartiallyAllowed = 1,
        ErrorUnknown = -2,
        ErrorApiNotAvailable = -3,
        ErrorInvalidRequest = -4,
        ErrorUpdateUnavailable = -5,
        ErrorUpdateNotAllowed = -6,
        ErrorDownloadNotPresent = -7,
        ErrorUpdateInProgress = -8,
        ErrorInternalError = -100,
        ErrorUserCanceled = -101,
        ErrorUpdateFailed = -102,
        ErrorPlayStoreNotFound = -103,
        ErrorAppNotOwned = -104,
    }

    public enum AppUpdateStatus
    {
        Unknown = 0,
        Pending = 1,
        Downloading = 2,
        Installing = 3,
        Installed = 4,
        Failed = 5,
        Canceled = 6,
        Downloaded = 11,
    }

    public enum UpdateAvailability
    {
        Unknown = 0,
        UpdateNotAvailable = 1,
        UpdateAvailable = 2,
        DeveloperTriggeredUpdateInProgress = 3,
    }

    public enum AppUpdateType
    {
        Flexible = 0,
        Immediate = 1,
    }

    public class AppUpdateInfo
    {
        internal AppUpdateInfo(UpdateAvailability updateAvailability, AppUpdateStatus appUpdateStatus)
        {
            UpdateAvailability = updateAvailability;
            AppUpdateStatus = appUpdateStatus;
        }

        public UpdateAvailability UpdateAvailability { get; }

        public AppUpdateStatus AppUpdateStatus { get; }
    }

    public class AppUpdateOptions
    {
        private AppUpdateOptions(AppUpdateType appUpdateType, bool allowAssetPackDeletion)
        {
            AppUpdateType = appUpdateType;
            AllowAssetPackDeletion = allowAssetPackDeletion;
        }

        public AppUpdateType AppUpdateType { get; }

        public bool AllowAssetPackDeletion { get; }

        public static AppUpdateOptions FlexibleAppUpdateOptions(bool allowAssetPackDeletion = false)
        {
            return new AppUpdateOptions(AppUpdateType.Flexible, allowAssetPackDeletion);
        }

        public static AppUpdateOptions ImmediateAppUpdateOptions(bool allowAssetPackDeletion = false)
        {
            return new AppUpdateOptions(AppUpdateType.Immediate, allowAssetPackDeletion);
        }
    }

    /// <summary>A started update; yield it in a coroutine to wait until it is done.</summary>
    public class AppUpdateRequest : CustomYieldInstruction
    {
        public AppUpdateStatus Status { get; internal set; }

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
            operation.SetResult(new AppUpdateInfo(UpdateAvailability.UpdateNotAvailable, AppUpdateStatus.Unknown));
            return operation;
        }

        /// <summary>There is no update to start: the request is done at once with ErrorUpdateUnavailable.</summary>
        public AppUpdateRequest StartUpdate(AppUpdateInfo appUpdateInfo, AppUpdateOptions appUpdateOptions)
        {
            return new AppUpdateRequest { Status = AppUpdateStatus.Failed, IsDone = true, Error = AppUpdateErrorCode.ErrorUpdateUnavailable };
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
