using Google.Play.Common.Internal;

namespace Google.Play.AppUpdate.Internal {
  public class AppUpdateAsyncOperation<TResult> : PlayAsyncOperationImpl<TResult, AppUpdateErrorCode> {
  /// <summary>
  /// Successful once the operation is done without an error code.
  /// </summary>
  public override bool IsSuccessful { get { return IsDone && Error == AppUpdateErrorCode.NoError; } }
}
}
