using System;

namespace Common.Client
{
    /// <summary>
    /// GET and POST to the game's server, with an optional header; the reply's text or the error goes to the
    /// callbacks.
    /// </summary>
    public interface IHttpConnection
    {
        void SendGet(string url, Action<string> successCallback, Action<string> failedCallback);
        void SendGet(string url, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback);
        void SendPost(string url, string data, Action<string> successCallback, Action<string> failedCallback);
        void SendPost(string url, string data, string header, string headerValue, Action<string> successCallback, Action<string> failedCallback);
        ServerResponse SendPostSync(string url, string data, string header, string headerValue);
    }
}
