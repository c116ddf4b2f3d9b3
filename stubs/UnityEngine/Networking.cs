// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest over an in-process hook (WebTransport.InProcess) or real HttpClient; WWW, WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class WebExchange
    {
        public string method;
        public string url;
        public string contentType;
        public byte[] body;
        public Dictionary<string, string> headers;
        public long responseCode;
        public byte[] responseBody;
        public string error;
        public float roundTrip;   // seconds of engine time an in-process answer takes to arrive (0: the next frame)
    }

    public static class WebTransport
    {
        // Called for every request when it is sent; true when it answered. When null or false: real HTTP.
        public static Func<WebExchange, bool> InProcess;

        static HttpClient s_client;

        internal static Task<WebExchange> SendHttp(WebExchange ex, int timeoutSeconds, CertificateHandler cert)
        {
            HttpClient client;
            if (cert != null)
            {
                var h = new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => c != null && cert.Validate(c.GetRawCertData()) };
                client = new HttpClient(h);
            }
            else client = s_client ??= new HttpClient();
            return Task.Run(async () =>
            {
                var req = new HttpRequestMessage(new HttpMethod(ex.method), ex.url);
                if (ex.body != null)
                {
                    req.Content = new ByteArrayContent(ex.body);
                    if (ex.contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", ex.contentType);
                }
                foreach (var kv in ex.headers)
                    if (!kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !req.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                        req.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                // A timeout of 0 is turned into a 100-second limit here, whereas Unity applies no
                // timeout at all when timeout is 0.
                var cts = new System.Threading.CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : TimeSpan.FromSeconds(100));
                try
                {
                    using (var resp = await client.SendAsync(req, cts.Token))
                    {
                        ex.responseCode = (long)resp.StatusCode;
                        ex.responseBody = await resp.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (TaskCanceledException) { ex.error = "Request timeout"; }
                catch (HttpRequestException e) when (e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound) { ex.error = "Cannot resolve destination host"; }
                catch (HttpRequestException e) when (e.InnerException is System.Security.Authentication.AuthenticationException) { ex.error = "Unable to complete SSL connection"; }
                catch (Exception) { ex.error = "Cannot connect to destination host"; }
                return ex;
            });
        }
    }

    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] data) => ValidateCertificate(data);
        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;
        public byte[] data => m_data;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] m_data;
        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => m_data ?? new byte[0];
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        internal virtual void Receive(byte[] body) { m_data = body ?? new byte[0]; isDone = true; }
        public virtual void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_path;
        public DownloadHandlerFile(string path) { m_path = path; }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
        /// <summary>
        /// The whole body is written to the file in one go once the response has finished, whereas
        /// Unity writes the file as the data arrives.
        /// </summary>
        internal override void Receive(byte[] body)
        {
            var dir = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(m_path, body ?? new byte[0]);
            base.Receive(new byte[0]);
        }
    }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_texture;
        readonly bool m_readable;
        /// <summary>
        /// The readable flag is stored but never used, so the texture is built the same way
        /// whichever value is passed, whereas Unity uses it to decide whether the texture stays
        /// readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { m_readable = readable; }
        public Texture2D texture => m_texture;
        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            var t = new Texture2D(2, 2);
            m_texture = t.LoadImage(body) ? t : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_op;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error { get; private set; }
        public long responseCode { get; private set; } = -1;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }
        Dictionary<string, string> m_responseHeaders;

        public void SetRequestHeader(string name, string value) => m_headers[name] = value;
        public string GetRequestHeader(string name) => m_headers.TryGetValue(name, out var v) ? v : null;

        [Obsolete("Use SendWebRequest")]
        public AsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            var ex = new WebExchange
            {
                method = method ?? kHttpVerbGET,
                url = url,
                body = uploadHandler?.data,
                contentType = uploadHandler != null ? (GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream") : GetRequestHeader("Content-Type"),
                headers = new Dictionary<string, string>(m_headers),
            };
            // The full body length is counted as uploaded at send time, so uploadedBytes never
            // shows progress the way Unity's counter does during a transfer.
            uploadedBytes = (ulong)(ex.body?.Length ?? 0);
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out _))
            {
                ex.error = "Cannot resolve destination host";
                m_op.CompleteNextFrame(() => Finish(ex));
                return m_op;
            }
            bool answered = false;
            var hook = WebTransport.InProcess;
            if (hook != null)
            {
                try { answered = hook(ex); }
                catch (Exception e) { Debug.LogException(e); ex.error = "Cannot connect to destination host"; answered = true; }
            }
            if (answered) { m_op.CompleteNextFrame(() => Finish(ex), ex.roundTrip); return m_op; }

            var task = WebTransport.SendHttp(ex, timeout, certificateHandler);
            Engine.AddPoller(() =>
            {
                if (!task.IsCompleted) return false;
                Finish(task.IsFaulted ? new WebExchange { error = "Cannot connect to destination host" } : task.Result);
                m_op.Complete();
                return true;
            });
            return m_op;
        }

        void Finish(WebExchange ex)
        {
            if (isDone) return;
            m_responseHeaders = new Dictionary<string, string>();
            if (ex.error != null)
            {
                responseCode = ex.responseCode > 0 ? ex.responseCode : 0;
                error = ex.error;
                result = Result.ConnectionError;
                downloadHandler?.Receive(new byte[0]);
            }
            else
            {
                responseCode = ex.responseCode == 0 ? 200 : ex.responseCode;
                var body = ex.responseBody ?? new byte[0];
                downloadedBytes = (ulong)body.Length;
                if (responseCode >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + responseCode + " " + Reason(responseCode);
                }
                else result = Result.Success;
                try { downloadHandler?.Receive(body); }
                catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
            }
            isDone = true;
        }

        static string Reason(long code)
        {
            var s = ((System.Net.HttpStatusCode)code).ToString();
            return s == code.ToString() ? "Unknown" : string.Concat(s.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static string EscapeURL(string s) => s == null ? null : System.Net.WebUtility.UrlEncode(s);
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> m_fields = new List<(string, byte[], string, string)>();
        bool m_binary;
        readonly string m_boundary = "----headless" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) => m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_binary = true;
            m_fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = m_binary ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!m_binary)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void WriteText(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_fields)
                {
                    WriteText("--" + m_boundary + "\r\n");
                    if (f.fileName == null) WriteText("Content-Disposition: form-data; name=\"" + f.name + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else WriteText("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    WriteText("\r\n");
                }
                WriteText("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    // The old WWW class: a UnityWebRequest underneath; yield it to wait until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_req;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_req = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            if (postData != null && (headers == null || !headers.ContainsKey("Content-Type"))) m_req.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if (headers != null) foreach (var h in headers) m_req.SetRequestHeader(h.Key, h.Value);
            m_req.SendWebRequest();
        }

        public override bool keepWaiting => !m_req.isDone;
        public bool isDone => m_req.isDone;
        public string error => m_req.isDone ? m_req.error : null;
        /// <summary>
        /// This only ever jumps from 0 to 1 when the request finishes, whereas Unity reports
        /// intermediate values while the upload runs.
        /// </summary>
        public float uploadProgress => m_req.isDone ? 1f : 0f;
        public void Dispose() => m_req.Dispose();

        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
    }
}
