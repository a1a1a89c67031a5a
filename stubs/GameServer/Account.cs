// Stands in for the game's REST server: one player's account as the server keeps it.
using System;
using System.Collections.Generic;
using Common.Client.Data;

namespace GameServer
{
    /// <summary>
    /// A player's account: how the player signs in (refresh token, device id, linked Google tokens), the
    /// access token of the current session, the server's copy of the document and the shipyard.
    /// </summary>
    public class Account
    {
        public Account(PlayerData player, string deviceId)
        {
            Player = player;
            DeviceId = deviceId;
            Queue = new ShipyardQueue(player);
        }

        public string Id => Player.Player.Id;
        public string RefreshToken { get; } = Guid.NewGuid().ToString("N");
        public string AccessToken { get; set; }
        public string DeviceId { get; }
        public List<string> ExternTokens { get; } = new List<string>();
        public PlayerData Player { get; }
        public ShipyardQueue Queue { get; }
    }
}
