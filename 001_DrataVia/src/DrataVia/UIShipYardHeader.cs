/*
 * Header for the shipyard that shows the player's name and money counts and refreshes them on
 * every player-data update. It is marked obsolete and not used. OnSpawn binds its buttons, fills
 * the header and subscribes to PlayerData.OnUpdate, and OnDespawn removes that subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI; 
using Warship.Models;
namespace DrataVia {
	[Obsolete("класс не используется")]
	public class UIShipYardHeader : BaseUI
    {
        /// <summary>
        /// Overwritten in OnSpawn with the UIPlayerHeader found on the same game object.
        /// </summary>
        public UIPlayerHeader playerInfoUpDate;
        #region Properties

        [Header("Text fields")]
        public Text shipYardName;
        public Text playerRank;
        public Text playerName;
        public Text rubyCount;
        public Text silverCount;
        public Text goldCount;

        [Header("Buttons")]
        public Tapper goToBank;
        public Tapper showProfile;

        [Header("PlayerInfo")]
        public UIPlayerHeader PlayerInfo;

        #endregion

        #region Methods

        /// <summary>
        /// Reads the current player once and copies the name and the Point, Silver and Gold amounts
        /// into their texts, with Point shown in the ruby field.
        /// </summary>
        private void UpDateInfoHeader()
        {
            Warship.Models.State.Player player = App.Backend.PlayerData.Player;
            playerName.text = player.Name;            
            rubyCount.text = player.Money.Point.ToString();
            silverCount.text = player.Money.Silver.ToString();
            goldCount.text = player.Money.Gold.ToString();
            playerInfoUpDate.UpdatePlayerPanel();
        }

        protected override void OnSpawn()
        {                                 
            App.UIManager.Bind(showProfile, UIEnums.UIShipYardHeader_showProfile, App.UI.ShowProfile);
            // Fetched before use so that UpdatePlayerPanel and UpDateInfoHeader act on this
            // object's own header component.
            playerInfoUpDate = base.gameObject.GetComponent<UIPlayerHeader>();
            playerInfoUpDate.UpdatePlayerPanel();
            App.Backend.PlayerData.OnUpdate += OnPlayerDataUpdate;
            UpDateInfoHeader();

            App.UIManager.Bind(goToBank, UIEnums.UIShipYardHeader_OnClick, 
                () => App.UI.ShowBank("silver"));
        }
        /// <summary>
        /// Removes the handler added in OnSpawn so a despawned header no longer reacts to player
        /// updates.
        /// </summary>
        protected override void OnDespawn()
        {                                 
            App.Backend.PlayerData.OnUpdate -= OnPlayerDataUpdate;
        }       
        #endregion
        /// <summary>
        /// The path is ignored; any player-data change redraws the whole header.
        /// </summary>
        private void OnPlayerDataUpdate(string path)
        {           
            UpDateInfoHeader();
        }

    }
}
