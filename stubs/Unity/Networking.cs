// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, its handlers, UnityWebRequestTexture) and UnityEngine.WWW: real HTTP through one HttpClient, off the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // One transfer, run on a worker Task; the frame loop sees it through the volatile done flag.
    internal sealed class Transfer
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        public volatile bool done;
        readonly ManualResetEventSlim finished = new ManualResetEventSlim();
        // While a transfer is pending, frames keep real time as on a phone: a frame waits for it up to one frame time.
        static int pacedFrame = -1;
        static DateTime frameEnd;
        public bool networkError;
        public long code;
        public string reason, error;
        public byte[] body = Array.Empty<byte>();

        internal static Transfer Start(string url, string method, byte[] upload, List<KeyValuePair<string, string>> headers, bool chunked, int timeout)
        {
            var t = new Transfer();
            Task.Run(async () =>
            {
                try { await t.Run(url, method, upload, headers, chunked, timeout); }
                catch (Exception e) { t.networkError = true; t.error = e.Message; }
                finally { t.done = true; t.finished.Set(); }
            });
            return t;
        }

        // A URL needs its scheme: a bare path is malformed, as in Unity.
        static bool TryParse(string url, out Uri uri)
        {
            uri = null;
            return url != null && url.IndexOf("://", StringComparison.Ordinal) > 0 && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == "http" || uri.Scheme == "https" || uri.Scheme == "file");
        }

        async Task Run(string url, string method, byte[] upload, List<KeyValuePair<string, string>> headers, bool chunked, int timeout)
        {
            if (!TryParse(url, out Uri uri)) { networkError = true; error = "Malformed URL"; return; }
            if (uri.IsFile)
            {
                try { body = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception) { networkError = true; error = "Cannot connect to destination host"; }
                return;
            }
            using var msg = new HttpRequestMessage(new HttpMethod(method), uri);
            if (upload != null) msg.Content = new ByteArrayContent(upload);
            foreach (var h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    (msg.Content ??= new ByteArrayContent(Array.Empty<byte>())).Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (chunked && msg.Content != null) msg.Headers.TransferEncodingChunked = true;
            using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using var response = await client.SendAsync(msg, cts.Token);
                code = (long)response.StatusCode;
                reason = response.ReasonPhrase;
                body = await response.Content.ReadAsByteArrayAsync(cts.Token);
            }
            catch (OperationCanceledException) { networkError = true; error = "Request timeout"; }
            catch (HttpRequestException e)
            {
                networkError = true;
                error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
        }

        internal bool Poll()
        {
            if (done) return true;
            if (Time.frameCount != pacedFrame) { pacedFrame = Time.frameCount; frameEnd = DateTime.UtcNow.AddSeconds(StandIn.Player.FrameTime); }
            TimeSpan left = frameEnd - DateTime.UtcNow;
            if (left > TimeSpan.Zero) finished.Wait(left);
            return done;
        }

        internal static string Text(byte[] bytes)
        {
            using var reader = new StreamReader(new MemoryStream(bytes), System.Text.Encoding.UTF8, true);
            return reader.ReadToEnd();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        readonly string url, method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Transfer transfer;

        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public void SetRequestHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this again starts a second transfer and replaces the first. Unity instead
            // throws InvalidOperationException once a request has been sent.
            transfer = Transfer.Start(url, method, uploadHandler?.data, headers, chunkedTransfer, timeout);
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Unlike Unity's isDone, which returns at once, reading isDone here can block the calling
        /// thread: each poll waits for the transfer until the current frame's time runs out.
        /// </summary>
        public bool isDone => transfer != null && transfer.Poll() && Finish();
        public bool isNetworkError => isDone && transfer.networkError;
        public bool isHttpError => isDone && !transfer.networkError && transfer.code >= 400;
        public long responseCode => isDone ? transfer.code : 0;
        public string error => !isDone ? null : transfer.networkError ? transfer.error
            : transfer.code >= 400 ? "HTTP/1.1 " + transfer.code + " " + transfer.reason : null;

        // Hands the body to the download handler on the main thread once the transfer is done.
        bool Finish()
        {
            if (downloadHandler != null && downloadHandler.bytes == null) downloadHandler.bytes = transfer.body;
            return true;
        }

        /// <summary>
        /// Does nothing here. Unity's Dispose frees the request's native resources and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        public override bool isDone => request.isDone;
    }

    public abstract class DownloadHandler
    {
        internal byte[] bytes;
        public string text => bytes == null ? string.Empty : Transfer.Text(bytes);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        // Built on first use on the main thread; data that is no image gives null.
        public Texture2D texture
        {
            get
            {
                if (tex == null && bytes != null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(bytes)) tex = t;
                }
                return tex;
            }
        }
    }

    public abstract class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
    }
}

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction
    {
        readonly Networking.Transfer transfer;

        public WWW(string url)
        {
            transfer = Networking.Transfer.Start(url, "GET", null, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>(), false, 0);
        }

        public bool isDone => transfer.Poll();
        public override bool keepWaiting => !isDone;
        public string error => !isDone ? null : transfer.networkError ? transfer.error
            : transfer.code >= 400 ? transfer.code + " " + transfer.reason : null;
        public byte[] bytes => isDone ? transfer.body : System.Array.Empty<byte>();
        public string text => Networking.Transfer.Text(bytes);

        public void Dispose() { }
    }
}
