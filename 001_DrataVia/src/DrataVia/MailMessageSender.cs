/*
 * Builds a support email from a caller-supplied subject tag, body text and source label, adds
 * player, server, device, localization and recent purchase details, and hands the result to the OS
 * as a mailto URL. Line breaks are written as percent-encoded CR LF pairs so they survive inside
 * the URL body. Player details are added only when the backend, its player data and the player all
 * exist; otherwise a single placeholder line is written. The subject collects the bracketed theme,
 * then the player tags, then the source.
 */
using System.Collections.Generic;
using static DrataVia.Settings;
using UnityEngine;

namespace DrataVia
{
    public static class MailMessageSender
    {
        public static void Send(string theme = "", string content = "", string source = "")
        {
            string sendTemeDevicePart = $"[{theme}]";
            string sendContentMessage = content;

            sendContentMessage += $"%0D%0A%0D%0A" +
                                  $"__DO NOT REMOVE__";

            if (App.Backend != null && App.Backend.PlayerData != null && App.Backend.PlayerData.Player != null)
            {
                sendTemeDevicePart += $" [{App.Backend.PlayerData.Player.Id}]";
                // The player id and the same bracketed marker, chosen by
                // BackendEx.WasRealMoneySpent, go into both the subject and the body.
                sendTemeDevicePart += BackendEx.WasRealMoneySpent() ? " [51615]" : " [15617]";

                string playerId = $"{App.Backend.PlayerData.Player.Id}";
                playerId += BackendEx.WasRealMoneySpent() ? " [51615]" : " [15617]";

                sendContentMessage += $"%0D%0A{playerId}";
                sendContentMessage += $"%0D%0ALevel: {App.Backend.PlayerLevel}";
                sendContentMessage += $"%0D%0AShips Count: {App.Backend.PlayerData.Player.Ships.Count}";
            }
            else
            {
                sendContentMessage += "%0D%0APlayerData not available!";
            }

            sendContentMessage += $"%0D%0ABackend Server: {App.BackendServer}";

            sendContentMessage += $"%0D%0APhoton Server: {App.PhotonServer}";

            sendContentMessage += $"%0D%0AOperating System: {SystemInfo.operatingSystem}";

            sendContentMessage += $"%0D%0ADevice Model: {SystemInfo.deviceModel}";

            sendContentMessage += $"%0D%0AGoogle Social Connected: {Settings.Inst.IsGoogleAuth.Bool}";
            sendContentMessage += $"%0D%0ASystem Language: {Application.systemLanguage}";

            if (Boot.Localization != null)
                sendContentMessage += $"%0D%0ACurrent Localization Language: {Boot.Localization.Language.ToString()}";

            List<PurchaseData> purchases = Settings.Inst.GetPurchasesList();
            if (purchases?.Count > 0)
            {
                sendContentMessage += $"%0D%0ALast Purchases:";
                // Walks backward from the last list entry and stops after at most ten: with 15
                // purchases i runs 14 down to 5, and with 3 it runs 2 down to 0.
                for (int i = purchases.Count - 1; i >= (purchases.Count > 10 ? purchases.Count - 10 : 0); i--)
                    sendContentMessage += $"%0D%0A{purchases[i].date} {purchases[i].productId}";
            }

            sendTemeDevicePart += $" {source}";

            // The subject and body are inserted as they are; only the CR LF pairs were encoded
            // above.
            Application.OpenURL(
                $"mailto:support@game.example?subject={sendTemeDevicePart}&body={sendContentMessage}");
        }
    }
}
