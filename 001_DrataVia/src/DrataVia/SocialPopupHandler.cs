/*
 * Shows the social popup when the map menu loads, if the backend's first popup entry allows it.
 * The constructor subscribes to the app's map-menu event, so the check runs again on every load.
 * It does nothing when there is no backend or no popup data.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DrataVia
{
    public class SocialPopupHandler
    {
        const Int32 BattlesAfterTutorial = 4;
        const Int32 BattlesInTutorial = 4;
        
        public SocialPopupHandler(App app)
        {
            app.MapMenuLoaded += OnMapMenuLoaded;
        }

        private void OnMapMenuLoaded(object sender, EventArgs e)
        {
            if (App.Backend == null
                || App.Backend.SocialPopupsData == null
                || App.Backend.SocialPopupsData.Count == 0)
                return;

            Int32 playerLevel = App.Backend.PlayerLevel;
            Int32 popupLevel = App.Backend.SocialPopupsData[0].PlayerLevel;

            Int32 joinCommunityViewed = App.Backend.PlayerData.Read<Int32>("joinCommunity");
            Int32 viewsLimit = App.Backend.SocialPopupsData[0].ViewsLimit;

            // Example: player level 5, entry level 5, 1 stored view and a limit of 2 gives true;
            // once 2 views are stored the popup stops showing.
            Boolean shown = playerLevel >= popupLevel && joinCommunityViewed < viewsLimit;

            Debug.LogFormat($"<b>Player's Level = {playerLevel}, limit = {popupLevel}, JoinCommunity views = {joinCommunityViewed}, limit = {viewsLimit}, result = {shown}</b>");

            if (shown)
                App.UI.ShowSocialPopup();
        }
    }
}
