/*
 * Spawns map edge views around the local player's ship and despawns them when the match ends. Both
 * handlers are subscribed in the constructor; ships of other players are ignored.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using System;
using System.Collections.Generic;


namespace DrataVia
{
    public class EdgeViewHolder
    {
        private List<MapEdgeView> edgeViews = new List<MapEdgeView>();

        public EdgeViewHolder(IMatch match, IPlayersHolder playersHolder)
        {
            match.FinishMatch += OnFinishMatch;
            playersHolder.ShipAdded += OnShipAdded;
        }

        private void OnFinishMatch(object sender, EventArgs e)
        {
            foreach (var edgeView in edgeViews)
                edgeView.Despawn();
            
            // Cleared after despawning, so a later ship addition starts a fresh set.
            edgeViews.Clear();
        }

        private void OnShipAdded(object sender, EventArgsGeneric<Ship> e)
        {
            if (e.Object1.Player.IsSelf == false)
                return;

            // One view for each Broadside value from 0 through 3, each tied to the ship's
            // transform.
            for(var i = 0; i < 4; i++)
                edgeViews.Add(App.SpawnMapEdgeView().Init((Broadside)(byte)i, e.Object1.transform));
        }
    }
}
