using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Serializers;
using Common.Models.Top;

namespace Common.Client.Controllers
{
    /// <summary>
    /// The server's tops (ratings): fetched on Refresh, kept for GetTop.
    /// </summary>
    public class TopsController
    {
        private readonly ApiController _api;
        private readonly Dictionary<string, TopState> _tops = new Dictionary<string, TopState>();

        public TopsController(ApiController api)
        {
            _api = api;
        }

        /// <summary>
        /// Fetches the top; the callback gets its players, best first.
        /// </summary>
        public void Refresh(string top, Action<List<PlayerTopState>> successCallback, Action<string> failedCallback)
        {
            _api.SendGet(_api.Server + "api/tops/" + top, json =>
            {
                var state = Json.Deserialize<TopState>(json);
                _tops[top] = state;
                successCallback(state.Players.Values.OrderByDescending(player => player.Score).ToList());
            }, failedCallback);
        }

        /// <summary>
        /// The top as last refreshed, or null before that.
        /// </summary>
        public TopState GetTop(string top)
        {
            return _tops.TryGetValue(top, out var state) ? state : null;
        }
    }
}
