using System;
using System.Collections.Generic;
using Common.Client.Serializers;
using Warship.Models.Data;

namespace Common.Client.Controllers
{
    /// <summary>
    /// The game's REST server as the player sees it: its address, and GET and POST signed with the player's
    /// access token.
    /// </summary>
    public class ApiController
    {
        private const string AuthHeader = "Authorization";

        private readonly IHttpConnection _http;

        public ApiController(IHttpConnection http)
        {
            _http = http;
        }

        /// <summary>
        /// The server's address, ending with a slash: "http://127.0.0.1:5080/".
        /// </summary>
        public string Server { get; set; }

        public string AccessToken { get; set; }

        public string PlayerUrl => Server + "api/player";

        public void SendGet(string url, Action<string> successCallback, Action<string> failedCallback)
        {
            _http.SendGet(url, AuthHeader, "Bearer " + AccessToken, successCallback, failedCallback);
        }

        public void SendPost(string url, string data, Action<string> successCallback, Action<string> failedCallback)
        {
            _http.SendPost(url, data, AuthHeader, "Bearer " + AccessToken, successCallback, failedCallback);
        }

        public void GetServers(Action<List<ServerData>> successCallback, Action<string> failedCallback)
        {
            SendGet(Server + "api/servers", json => successCallback(Json.Deserialize<List<ServerData>>(json)), failedCallback);
        }
    }
}
