using System;
using Common.Client.Controllers;
using Common.Models.Data;

namespace Common.Client.Data
{
    /// <summary>
    /// The game's static data: ships, shop, chests, awards, levels, read by slash paths.
    /// </summary>
    public class CommonData : DataDocument, ICommonData
    {
        private readonly ApiController _api;

        public CommonData()
        {
        }

        public CommonData(ApiController api)
        {
            _api = api;
        }

        /// <summary>
        /// Loads the whole static data from the server.
        /// </summary>
        public void UpdateAll(Action successCallback, Action<string> failedCallback)
        {
            _api.SendGet(_api.Server + "api/static", json =>
            {
                Load(json);
                successCallback();
            }, failedCallback);
        }
    }
}
