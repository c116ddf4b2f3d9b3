/// <summary>
/// Counts the game's server requests, the bytes they moved and the failed ones.
/// </summary>
public class PSProfiler
{
    private static PSProfiler _instance;

    public static PSProfiler Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PSProfiler();
            return _instance;
        }
    }

    public int Requests { get; private set; }
    public int Errors { get; private set; }
    public ulong UploadedBytes { get; private set; }
    public ulong DownloadedBytes { get; private set; }

    public void IncrementRequests(ulong uploadedBytes, ulong downloadedBytes)
    {
        Requests++;
        UploadedBytes += uploadedBytes;
        DownloadedBytes += downloadedBytes;
    }

    public void IncrementErrors()
    {
        Errors++;
    }
}
