/*
 * Sends HTTP GET and JSON POST requests through UnityWebRequest and reports each result to
 * callbacks as either response text or an error string. The asynchronous overloads build a
 * request, then run it as a coroutine in SendCycle, which polls once per frame within a ten-second
 * budget and raises OnTimedout if that budget runs out. PostJson is the shared builder for POST
 * requests. SendPostSync instead blocks the calling thread until its request finishes.
 */
using System;
using System.Collections;
using System.Text;
using Common.Client;
using UnityEngine;
using UnityEngine.Networking;


namespace DrataVia
{
    public class Http : BaseObj, IHttpConnection
    {
        /// <summary>
        /// In seconds: SendCycle counts it down in frame time, and SendPostSync passes it to
        /// UnityWebRequest.timeout.
        /// </summary>
        private const int REQUEST_TIMEOUT_SEC = 10;


        /// <summary>
        /// Starts with an empty handler so SendCycle can invoke it without a null check.
        /// </summary>
        public event Action OnTimedout = () => { };


        public void SendPost(string url, string data, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("Http SendPost: url = " + url + ", data = " + data);
            var request = PostJson(url, data);
            // The success callback gets only the buffered response text, not the handler.
            StartCoroutine(SendCycle(request, res => successCallback(res.text), failedCallback));
        }

        public static UnityWebRequest PostJson(string uri, string postData)
        {
            Debug.Log("Http PostJson: uri = " + uri + ", postData = " + postData);
            var request = new UnityWebRequest(uri, "POST");
            byte[] bodyRaw = null;
            // Null or empty data leaves bodyRaw null, so the POST carries no body bytes.
            if (!string.IsNullOrEmpty(postData)) {
                bodyRaw = Encoding.UTF8.GetBytes(postData);
            }
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.uploadHandler.contentType = "application/json";
            // SendCycle installs its own buffer later, but this one lets callers of PostJson read
            // the response directly.
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }


        public void SendPost(string url, string data, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("Http SendPost: url = " + url + ", data = " + data + ", header = " + header);
            var request = PostJson(url, data);
            request.SetRequestHeader(header, headerValue);
            StartCoroutine(SendCycle(request, res => successCallback(res.text), failedCallback));
        }


        public void SendGet(string url, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("Http SendGet: url = " + url + ", header = " + header);
            var request = UnityWebRequest.Get(url);
            request.SetRequestHeader(header, headerValue);
            StartCoroutine(SendCycle(request, res => successCallback(res.text), failedCallback));
        }


        public void SendGet(string url, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("Http SendGet: url = " + url);
            var request = UnityWebRequest.Get(url);
            StartCoroutine(SendCycle(request, res => successCallback(res.text), failedCallback));
        }


        public ServerResponse SendPostSync(string url, string data, string header, string headerValue)
        {
            Debug.Log("Http SendPostSync: url = " + url + ", data = " + data + ", header = " + header);
            var request = PostJson(url, data);
            request.SetRequestHeader(header, headerValue);
            request.downloadHandler = new DownloadHandlerBuffer();
            // The wait below has no counter of its own, so this timeout is what bounds it.
            request.timeout = REQUEST_TIMEOUT_SEC;
            var operation = request.SendWebRequest();
            // Spins on the calling thread until the operation reports done.
            do {
                
            } while (!operation.isDone);
            // The response is built before Dispose so it can still read from the live request.
            var result = new ServerResponse(request);
            request.Dispose();
            return result;
        }


        private IEnumerator SendCycle(UnityWebRequest www, Action<DownloadHandler> successCallback, Action<string> failedCallback)
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            // Counted down by Time.deltaTime, so the budget is game time: at 60 fps it lasts about
            // 600 frames.
            float timeoutCounter = REQUEST_TIMEOUT_SEC;
            var op = www.SendWebRequest();

            while (!op.isDone && timeoutCounter > 0) {
                yield return null;
                timeoutCounter -= Time.deltaTime;
            }

            // This is checked first, so a request still pending is reported as a timeout rather
            // than by its error text.
            if (!op.isDone) {
                OnTimedout();
                failedCallback($"Timedout {REQUEST_TIMEOUT_SEC}");
            } else if (www.error != null) {
                // The message is the response code, then a space, then the error text.
                failedCallback($"{www.responseCode} {www.error}");
            } else {
                successCallback(www.downloadHandler);
            }
        }
    }
}
