using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia
{
    /// <summary>
    /// The other half of Player: the map-edge check that OnUpdate steers the own ship back by.
    /// </summary>
    public partial class Player
    {
        /// <summary>
        /// True while the ship is past the battle map's bounds and not yet heading back in; side tells OnUpdate which way to
        /// turn away: Left when the way out is on the ship's left (it turns to starboard), else Front (it turns to port).
        /// </summary>
        bool IsLeavingBattlefield(out Broadside side)
        {
            side = Broadside.None;
            if (App.MapBattle == null)
                return false;

            var coords = App.MapBattle.GetMapCoords(Ship.transform.position);
            var outward = new Vector3(coords.x > 1 ? 1 : coords.x < -1 ? -1 : 0, 0, coords.y > 1 ? 1 : coords.y < -1 ? -1 : 0);
            if (outward == Vector3.zero)
                return false;

            var angle = Vector3.SignedAngle(Ship.transform.forward, outward, Vector3.up);
            if (Mathf.Abs(angle) >= 135)
                return false;

            side = angle < 0 ? Broadside.Left : Broadside.Front;
            return true;
        }
    }
}
