// Stand-in for UnityEngine.Networking: UnityWebRequest handed on to HttpClient (the call is made inside SendWebRequest, done on the next frame).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }

        /// <summary>
        /// Does nothing in this stub, while Unity's UploadHandler.Dispose releases the handler's
        /// native memory; DownloadHandler.Dispose below is empty in the same way.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        // seconds; 0 is no limit
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) { m_Headers.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>
        /// In this stub the request runs synchronously inside Send, so the caller blocks until the
        /// whole response body has been read, and result, error and responseCode are already set
        /// when this returns. Unity's SendWebRequest instead returns at once and runs the request
        /// in the background.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Send();
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.SetDoneNextFrame();
            return op;
        }

        void Send()
        {
            using HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null && uploadHandler.data != null) req.Content = new ByteArrayContent(uploadHandler.data);
            foreach (var h in m_Headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            using CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using HttpResponseMessage resp = s_Client.Send(req, cts.Token);
                responseCode = (long)resp.StatusCode;
                byte[] body;
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    resp.Content.ReadAsStream(cts.Token).CopyTo(ms);
                    body = ms.ToArray();
                }
                if (downloadHandler != null)
                {
                    downloadHandler.m_Data = body;
                }
                if (resp.IsSuccessStatusCode) result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
                responseCode = 0;
            }
            catch (HttpRequestException ex)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host (" + ex.Message + ")";
                responseCode = 0;
            }
        }

        public void Dispose()
        {
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }
}
