/*
 * Ships branch of the action tree. It holds the "upgrade" and "part" child nodes, whose requests
 * reach the server with "ships" added in front of their path.
 */
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Chest;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;
using Warship.Runtime.IO;
using StaticSource = Common.Models.Data.ICommonData;
using Warship.PhotonPlugin.Common;
using Warship.Models.Handlers;

namespace Warship.Models.Actions
{
    public class ShipsActions : ActionNode
    {
        public UpgradeShips Upgrade
        {
            get;
            set;
        }
        public PartActions Part
        {
            get;
            set;
        }

        public ShipsActions()
        {
            Upgrade = AddNode<UpgradeShips>("upgrade");
            Part = AddNode<PartActions>("part");
        }
    }
}
