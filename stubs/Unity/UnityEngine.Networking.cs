// Stand-in for Unity's web requests and analytics (UnityEngine.Networking, UnityEngine.Analytics): a
// plain stand-in, not Unity's code. UnityWebRequest makes the real HTTP request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] _data;

        public UploadHandlerRaw(byte[] inData)
        {
            _data = inData;
        }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }

    /// <summary>
    /// A coroutine that yields this resumes once the request has finished.
    /// </summary>
    public class UnityWebRequestAsyncOperation : YieldInstruction
    {
        private readonly Task _task;

        internal UnityWebRequestAsyncOperation(Task inTask)
        {
            _task = inTask;
        }

        internal override bool keepWaiting { get { return !_task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly string _url;
        private readonly string _method;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public UnityWebRequest(string inUrl, string inMethod)
        {
            _url = inUrl;
            _method = inMethod;
        }

        public UploadHandlerRaw uploadHandler { get; set; }
        public DownloadHandlerBuffer downloadHandler { get; set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public void SetRequestHeader(string inName, string inValue)
        {
            // Unity throws here for reserved header names and for names or values with invalid
            // characters; this stub stores any pair.
            _headers[inName] = inValue;
        }

        /// <summary>
        /// Lets go of the handlers, as Unity does with their native buffers.
        /// </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        /// <summary>
        /// Unity throws if a request is sent a second time; this stub sends it again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Send());
        }

        private async Task Send()
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(_method), _url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler._data);
            }
            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(request))
                {
                    responseCode = (long)response.StatusCode;
                    // An HTTP error status sets isHttpError but leaves error null here, while
                    // Unity also fills error for such a response.
                    isHttpError = responseCode >= 400;
                    string body = await response.Content.ReadAsStringAsync();
                    if (downloadHandler != null) downloadHandler.text = body;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Nothing is sent anywhere: the event and its data are logged.
        /// </summary>
        public static void CustomEvent(string inEventName, IDictionary<string, object> inEventData)
        {
            List<string> data = new List<string>();
            foreach (KeyValuePair<string, object> pair in inEventData)
            {
                data.Add(pair.Key + "=" + pair.Value);
            }
            Debug.Log("Analytics event " + inEventName + ": " + string.Join(", ", data));
        }
    }
}
