// Stands in for the game's REST server: one player's account as the server keeps it.
using System;
using System.Collections.Generic;
using Common.Client.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// A player's account: how the player signs in (refresh token, device id, linked Google tokens), the
    /// access token of the current session, the server's copy of the document and the shipyard; as JSON, what the
    /// server's accounts file keeps of it.
    /// </summary>
    public class Account
    {
        public Account(PlayerData player, string deviceId)
        {
            Player = player;
            DeviceId = deviceId;
            Queue = new ShipyardQueue(player);
        }

        [JsonIgnore] public string Id => Player.Player.Id;
        [JsonProperty] public string RefreshToken { get; private set; } = Guid.NewGuid().ToString("N");
        public string AccessToken { get; set; }
        [JsonProperty] public string DeviceId { get; private set; }
        public List<string> ExternTokens { get; } = new List<string>();
        [JsonIgnore] public PlayerData Player { get; }
        public ShipyardQueue Queue { get; }
        [JsonProperty] private JObject Document { get => JObject.Parse(Player.ToString()); set => Player.Load(value.ToString()); }
    }
}
