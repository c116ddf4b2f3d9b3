using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Time, file and download helpers of the ad layer. Files live in Application.persistentDataPath.
/// </summary>
public static class AdUtils
{
    /// <summary>
    /// Unix time in seconds.
    /// </summary>
    public static long GetCurrentTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// GETs the url and parses the body as JSON. The task faults on a network or HTTP error or a
    /// body that does not parse; an empty body gives default(T).
    /// </summary>
    public static Task<T> DownloadJsonTask<T>(string url)
    {
        TaskCompletionSource<T> completionSource = new TaskCompletionSource<T>();
        UnityWebRequest request = UnityWebRequest.Get(url);
        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        operation.completed += _ =>
        {
            try
            {
                if (request.result != UnityWebRequest.Result.Success)
                {
                    completionSource.TrySetException(new Exception("Download failed for " + url + ": " + request.error));
                    return;
                }
                string body = request.downloadHandler != null ? request.downloadHandler.text : null;
                completionSource.TrySetResult(string.IsNullOrEmpty(body) ? default(T) : JsonConvert.DeserializeObject<T>(body));
            }
            catch (Exception e)
            {
                completionSource.TrySetException(e);
            }
            finally
            {
                request.Dispose();
            }
        };
        return completionSource.Task;
    }

    /// <summary>
    /// Text of the file, or "" when it does not exist.
    /// </summary>
    public static string LoadTextFromFile(string fileName)
    {
        string path = GetFilePath(fileName);
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    public static void WriteTextToFile(string fileName, string text)
    {
        string path = GetFilePath(fileName);
        string directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(path, text ?? string.Empty);
    }

    private static string GetFilePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }
}
