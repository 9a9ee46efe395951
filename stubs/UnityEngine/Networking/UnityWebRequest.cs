// Stand-in for UnityEngine.Networking's UnityWebRequest, its handlers and form sections, handing on to HttpClient (Unity is not rebuilt here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }

        byte[] sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data);
        }

        public string sectionName { get; private set; }

        public byte[] sectionData { get; private set; }
    }

    public class UploadHandler
    {
        internal HttpContent content;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            content = new ByteArrayContent(data);
        }
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// No member has the value 0, so result reads as an unnamed 0 until the request finishes;
        /// Unity names that value InProgress and also has DataProcessingError.
        /// </summary>
        public enum Result
        {
            Success = 1,
            ConnectionError,
            ProtocolError,
        }

        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private Task task;

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public Result result { get; private set; }

        public bool isDone
        {
            get { return task != null && task.IsCompleted; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData));
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (IMultipartFormSection section in multipartFormSections)
            {
                form.Add(new ByteArrayContent(section.sectionData), section.sectionName);
            }
            return new UnityWebRequest(uri, "POST") { uploadHandler = new UploadHandler { content = form }, downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Send();
            return new UnityWebRequestAsyncOperation { done = () => isDone };
        }

        private async Task Send()
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url) { Content = uploadHandler?.content };
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using (CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request, cts.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        if (downloadHandler != null)
                        {
                            downloadHandler.bytes = await response.Content.ReadAsByteArrayAsync(cts.Token);
                        }
                        result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                        error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException)
                {
                    result = Result.ConnectionError;
                    error = "Request timeout";
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
            }
        }

        /// <summary>
        /// Does nothing here; in Unity, Dispose releases the request's native resources and, by
        /// default, its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
