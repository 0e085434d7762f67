// Unity engine stand-in: web requests doing real HTTP, and reading file:// addresses from disk. A request sent in one
// frame has its answer before the next frame's coroutines run (the frame waits for it), so runs stay repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here fails after 10 seconds, with responseCode 0 and the exception's
        /// message as error. UnityWebRequest's timeout defaults to 0, which means it never times
        /// out.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly List<(Task task, Action done)> Pending = new List<(Task, Action)>();
        private readonly string _url;
        private readonly string _postData;

        private UnityWebRequest(string url, string postData)
        {
            _url = url;
            _postData = postData;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, null);

        /// <summary>Sends postData as a form body, as it is given.</summary>
        public static UnityWebRequest Post(string url, string postData) => new UnityWebRequest(url, postData ?? "");

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task<(long, string, string)> task = Task.Run(async () =>
            {
                try
                {
                    if (_url.StartsWith("file://"))
                        return (200L, File.ReadAllText(new Uri(_url).LocalPath), (string)null);
                    using var response = _postData == null ? await Client.GetAsync(_url)
                        : await Client.PostAsync(_url, new StringContent(_postData, Encoding.UTF8, "application/x-www-form-urlencoded"));
                    return ((long)response.StatusCode, await response.Content.ReadAsStringAsync(), (string)null);
                }
                catch (Exception e)
                {
                    return (0L, "", e.Message);
                }
            });
            lock (Pending)
                Pending.Add((task, () =>
                {
                    (responseCode, downloadHandler.text, error) = task.Result;
                    isNetworkError = error != null;
                    isHttpError = responseCode >= 400;
                    if (isHttpError)
                        error = "HTTP/1.1 " + responseCode;
                    op.Complete();
                }));
            return op;
        }

        /// <summary>Waits for the requests in flight and completes them on the frame loop's thread.</summary>
        internal static void CompletePending()
        {
            List<(Task task, Action done)> pending;
            lock (Pending)
            {
                pending = new List<(Task, Action)>(Pending);
                Pending.Clear();
            }
            foreach (var (task, done) in pending)
            {
                task.Wait();
                done();
            }
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;
        private readonly AsyncOperation _operation;

        public WWW(string url)
        {
            _request = UnityWebRequest.Get(url);
            _operation = _request.SendWebRequest();
        }

        public bool isDone => _operation.isDone;
        public string error => _request.error;
        public string text => _request.downloadHandler.text;
        public override bool keepWaiting => !isDone;
        public void Dispose() => _request.Dispose();
    }
}
