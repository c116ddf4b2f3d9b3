/*
 * Sends game text data and photos to the game server's S3 upload endpoint over the shared
 * connection. Debug file names are built from a prefix, the user's sync id when there is one, and
 * the current timestamp.
 */
using System.Text;
using Wellezo.Core.Util;

namespace Match3
{
    public class S3Uploader
    {
        public static void UploadUserLocalFileToS3(string prefix, string dataStr)
        {
            // The name is built fresh on each call, so two uploads with the same prefix differ
            // only by timestamp; the folder argument passed below is empty.
            string filenameToDebugWith = GetDebugFileNameToUploadToS3 (prefix);
            ConnectionWrapper.Conn.UploadTextFileToS3 (Constants.GAME_SERVER_UPLOAD, dataStr, filenameToDebugWith, "");
        }

        public static string GetDebugFileNameToUploadToS3(string filePrefix)
        {
            StringBuilder _uploadFileNameBuilder = new StringBuilder();
            _uploadFileNameBuilder.Append(filePrefix);
            _uploadFileNameBuilder.Append("_");
            // The sync id segment and its underscore are skipped when the id is empty. Prefix
            // "board" with sync id "abc" gives board_abc_ then the timestamp; without an id it
            // gives board_ then the timestamp.
            if (!string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            {
                _uploadFileNameBuilder.Append(UserWrapper.Instance.SyncId);
                _uploadFileNameBuilder.Append("_");
            }
            _uploadFileNameBuilder.Append(PSUtil.GetCurrentTimestamp());
            return _uploadFileNameBuilder.ToString();
        }
        
        public static void UploadTextFileToS3(string content, string filename, string foldername)
        {
            ConnectionWrapper.Conn.UploadTextFileToS3(Constants.GAME_SERVER_UPLOAD, content, filename, foldername);
        }

        public static void UploadPhotoToServer(string filenameOnDisk, string filenameToUploadWith, string foldername, System.Action<object[]> OnPhotoUploaded, object[] parameters)
        {
            // UploadPhoto is set before any check, so it is true even when no upload starts. An
            // upload starts only when there is a sync id and no upload is already in progress, and
            // the in-progress flag is raised before the call.
            Game.GameInstance.UploadPhoto = true;
            if (!string.IsNullOrEmpty(UserWrapper.Instance.SyncId)) {
                if (!Game.GameInstance.uploadPhotoInProgress)
                {
                    Game.GameInstance.uploadPhotoInProgress = true;
                    ConnectionWrapper.Conn.UploadPhotoToS3(Constants.GAME_SERVER_UPLOAD, filenameOnDisk, filenameToUploadWith, foldername, OnPhotoUploaded, parameters);
                }
            }
        }
    }
}
