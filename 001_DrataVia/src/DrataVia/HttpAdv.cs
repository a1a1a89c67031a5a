/*
 * Alternative IHttpConnection with a 30-second per-request timeout, error logging, analytics
 * events and a count of consecutive failures. Async calls go through SendCycle, which sorts each
 * result into network error, HTTP error, empty body or success. Every failure path goes through
 * HandleError, which increments and reports the counter; only a successful async response resets
 * it. A 401 from either path sets App.Backend.force and calls App.Backend.Initialize. SendPostSync
 * sorts results the same way but blocks and returns a ServerResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common.Client;
using DrataVia;
using UnityEngine;
using UnityEngine.Networking;


namespace DrataVia
{
    public class HttpAdv : BaseObj, IHttpConnection
    {
        private const int REQUEST_TIMEOUT_SEC = 30;
        private const int FailedRequestThreshold = 10;
        /// <summary>
        /// Consecutive failures; reset only in SendCycle's success branch.
        /// </summary>
        private int failedRequestCount = 0;

        /// <summary>
        /// Turns true after ten failures in a row; nine failures followed by a success bring the
        /// count back to zero.
        /// </summary>
        public bool ConnectionError => failedRequestCount >= FailedRequestThreshold;

        public void SendGet(string url, Action<string> successCallback, Action<string> failedCallback)
        {
            UnityWebRequest webRequest = UnityWebRequest.Get(url);
            // Passed without debugData, so its log lines show an empty data field.
            StartCoroutine(SendCycle(webRequest, successCallback, failedCallback));
        }

        public void SendGet(string url, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("HttpAdv SendGet url = " + url + ", header = " + header);
            UnityWebRequest webRequest = UnityWebRequest.Get(url);
            webRequest.SetRequestHeader(header, headerValue);
            StartCoroutine(SendCycle(webRequest, successCallback, failedCallback));
        }

        public void SendPost(string url, string data, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("HttpAdv SendPost url = " + url + ", data = " + data);
            UnityWebRequest webRequest = PostJson(url, data);
            // data is passed along only for logging.
            StartCoroutine(SendCycle(webRequest, successCallback, failedCallback, data));
        }

        public void SendPost(string url, string data, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback)
        {
            Debug.Log("HttpAdv SendPost url = " + url + ", data = " + data + ", header = " + header);
            UnityWebRequest webRequest = PostJson(url, data);
            webRequest.SetRequestHeader(header, headerValue);
            StartCoroutine(SendCycle(webRequest, successCallback, failedCallback, data));
        }

        public ServerResponse SendPostSync(string url, string data, string header, string headerValue)
        {
            Debug.Log("HttpAdv SendPostSync! url = " + url + ", data = " + data + ", header = " + header);
            UnityWebRequest webRequest = PostJson(url, data);
            webRequest.SetRequestHeader(header, headerValue);
            // Set before sending, so Unity fails the request after 30 seconds and the loop below
            // ends.
            webRequest.timeout = REQUEST_TIMEOUT_SEC;
            webRequest.SendWebRequest();
            // Blocks the calling thread until the request is done; no frame passes meanwhile.
            while (!webRequest.isDone)
            {
            }

            string url1 = webRequest.url;
            long responceCode = webRequest.responseCode;
            string error = webRequest.error;
            string text = webRequest.downloadHandler.text;
            // A network error is only logged here: HandleError is not called and the failure count
            // stays the same.
            if (webRequest.isNetworkError)
                Debug.LogError("HttpAdv SendPostSync: NET error! error = " + error + "; requested url = " + url + ", data = " + data);
            else if (webRequest.isHttpError)
            {
                // A 401 makes App.Backend reinitialise with force set, before the error is logged.
                if (responceCode == 401L)
                {
                    App.Backend.force = true;
                    App.Backend.Initialize();
                }
                Debug.LogError(string.Format("HttpAdv SendPostSync: HTTP error! requested url = {0}, data = {1}; code = {2}, response = {3}", url1, data, responceCode, text));
            }
            else
            {
                Debug.Log(string.Format("HttpAdv SendPostSync: RECEIVED! requested url = {0}, data = {1}; code = {2}, response = {3}", url1, data, responceCode, text));
                // An empty body on a success counts as a failure, with no exception for 204. The
                // null callback means only the counter and analytics see it.
                if (string.IsNullOrEmpty(text))
                    HandleError(null, string.Format("ERROR! Response text is null or empty! url = {0}, data = {1}; code = {2}", url1, data, responceCode), responceCode);
            }
            // Built from the request whatever the outcome, and before Dispose releases it.
            ServerResponse serverResponse = new ServerResponse(webRequest);
            webRequest.Dispose();
            return serverResponse;
        }


        private IEnumerator SendCycle(UnityWebRequest webRequest, Action<string> successCallback, Action<string> failedCallback, string debugData = "")
        {
            // The timeout has to be set before SendWebRequest for Unity to apply it.
            webRequest.timeout = REQUEST_TIMEOUT_SEC;
            yield return webRequest.SendWebRequest();
            // These values are read up front because every branch disposes the request before
            // logging or reporting.
            var code = webRequest.responseCode;
            var url = webRequest.url;
            var error = webRequest.error;
            if (webRequest.isNetworkError) {
                Debug.LogError($"HttpAdv SendCycle: NET error! error = {error}, requested url = {url}, data = {debugData}, code = {code}");
                webRequest.Dispose();
                
                // Network failures go to analytics and are flushed at once, then are also counted
                // through HandleError, which sends its own event.
                var eventName = "webRequest_network_error";
                var eventValues = new Dictionary<string, object>();
                eventValues.Add("Url", url);
                eventValues.Add("Error_Message", error);
                eventValues.Add("code", code.ToString());
                App.Analytics?.DebugEvent(eventName, eventValues);
                App.Analytics?.ForceSend();
                
                HandleError(failedCallback, error, code);
            } else if (webRequest.isHttpError) {
                // A 401 forces App.Backend to reinitialise; the request still goes on to
                // HandleError and the failed callback.
                if (code == 401) {
                    Debug.LogError("code = 401");
                    var eventName = "starting_code401";
                    App.Analytics?.Event(eventName);
                    App.Analytics?.ForceSend();
                    App.Backend.force = true;
                    App.Backend.Initialize();
                }
                Debug.LogError($"HttpAdv SendCycle: HTTP error! error = {error}, requested url = {url}, data = {debugData}, code = {code}");
                webRequest.Dispose();
                HandleError(failedCallback, error, code);
            } else {
                // Body and code are copied before Dispose releases the download handler.
                var response = webRequest.downloadHandler.text;
                var responseCode = webRequest.responseCode;
                webRequest.Dispose();
                Debug.Log($"HttpAdv SendCycle: RECEIVED! url = {url}, response = {response}, data = {debugData}, code = {code}");
                // 204 No Content may be empty and is passed to successCallback as is; any other
                // empty body is a failure.
                if (string.IsNullOrEmpty(response) && responseCode != 204) {
                    HandleError(
                        failedCallback,
                        "ERROR! Response text is null or empty! url = " + url + ", data = " + debugData + ", code = " + code,
                        code
                    );
                } else {
                    successCallback(response);
                    // The reset runs after successCallback, so if the callback throws, the counter
                    // keeps its value.
                    failedRequestCount = 0;
                }
            }
        }


        private void HandleError(Action<string> failedCallback, string errMsg, long code)
        {
            // Increments for every failure, including those from SendPostSync, which passes a null
            // callback.
            failedRequestCount++;
            Debug.LogWarningFormat("Http Failed Request Count \"{0}\"", failedRequestCount);
            var eventName = "starting_HttpFailedRequest";
            var eventValues = new Dictionary<string, object>();
            eventValues.Add("Failed_Request_Count", failedRequestCount);
            eventValues.Add("Code", code);
            eventValues.Add("Error_Message", errMsg);
            App.Analytics?.Event(eventName, eventValues);
            App.Analytics?.ForceSend();
            // The caller sees the code, a space and the message, e.g. code 500 with "error" gives
            // "500 error".
            failedCallback?.Invoke($"{code} {errMsg}");
        }


        public static UnityWebRequest PostJson(string uri, string postData)
        {
            // Null or empty postData leaves the body empty; the request is a JSON POST with a
            // buffered download handler.
            var request = new UnityWebRequest(uri, "POST");
            byte[] bodyRaw = null;
            if (!string.IsNullOrEmpty(postData)) {
                bodyRaw = Encoding.UTF8.GetBytes(postData);
            }
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.uploadHandler.contentType = "application/json";
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }


        public class AcceptAllCertificatesSignedWithASpecificKeyPublicKey : CertificateHandler
        {
            protected override bool ValidateCertificate(byte[] certificateData)
            {
                return true;
            }

        }
    }
}
