// Stands in for UnityEngine.Networking.UnityWebRequest (+ UnityEngine.WWWForm): requests really go out through .NET's HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        // application/x-www-form-urlencoded body.
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { public byte[] data { get; protected set; } public string contentType; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler { }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// In this stub, every request times out after 30 seconds and then reports a timeout error.
        /// In Unity, a UnityWebRequest's timeout defaults to 0, which means it never times out.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string url, method;
        readonly List<(string name, string value)> headers = new List<(string, string)>();
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool chunkedTransfer; // ignored: bodies are always sent whole
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST")
        {
            uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" },
            downloadHandler = new DownloadHandlerBuffer(),
        };

        public void SetRequestHeader(string name, string value) => headers.Add((name, value));

        // Each request's message and response are released when it ends; nothing more is held.
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        async Task Send()
        {
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var (name, value) in headers)
                {
                    if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    { if (msg.Content != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(value); }
                    else if (!msg.Headers.TryAddWithoutValidation(name, value)) msg.Content?.Headers.TryAddWithoutValidation(name, value);
                }
                // Only the status is kept: the response body is never read or stored, so a
                // DownloadHandlerBuffer here holds nothing. In Unity, DownloadHandlerBuffer
                // exposes the received body through its data and text.
                using var resp = await client.SendAsync(msg);
                error = resp.IsSuccessStatusCode ? null : $"HTTP/{resp.Version} {(int)resp.StatusCode} {resp.ReasonPhrase}";
                responseCode = (long)resp.StatusCode;
            }
            catch (Exception e) { responseCode = 0; error = e is TaskCanceledException ? "Request timeout" : e.Message; }
        }
    }
}
