using System;

namespace DrataVia
{
    /// <summary>
    /// The room's "MatchEvent" network object, made by the room's creator: its spawn on a client starts that client's
    /// match (Match, PlayersHolder), its despawn ends it.
    /// </summary>
    public class MatchEvent : PhotonObj
    {
        public static event EventHandler SpawnedEvent;
        public static event EventHandler DespawnedEvent;

        protected override void OnPhotonSpawn()
        {
            SpawnedEvent.SafeRaise(this, EventArgs.Empty);
        }

        protected override void OnPhotonDespawn()
        {
            DespawnedEvent.SafeRaise(this, EventArgs.Empty);
        }
    }
}
