/*
 * Specializes the Play async operation for app updates, reporting failures as AppUpdateErrorCode
 * values.
 */
using Google.Play.Common.Internal;

namespace Google.Play.AppUpdate.Internal {
  public class AppUpdateAsyncOperation<TResult> : PlayAsyncOperationImpl<TResult, AppUpdateErrorCode> {
  public override bool IsSuccessful { get; }
}
}
