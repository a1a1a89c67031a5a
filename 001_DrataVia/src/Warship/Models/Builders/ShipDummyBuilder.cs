/*
 * Builds ShipDummy models for display. They combine the backend's static ship data with either the
 * player's stored ship state or an existing battle ShipEntity. Combat stats come from
 * BattleEntityBuilder.FillShip or are copied from the entity. Descriptive fields, flags and skins
 * come from FillShipDummy.
 */
using Common.Models.Data;
using Warship.Models.Dummy;
using DrataVia;
using Warship.Models.Data.Ship;
using Warship.Models.State;
using Warship.Models.State.ShipState;

namespace Warship.Models.Builders
{
    public static class ShipDummyBuilder
    {
        /// <summary>
        /// Uses the same null rules as BattleEntityBuilder.MakeShipEntity: no null is returned only
        /// for an owned ship with at least one battle.
        /// </summary>
        public static ShipDummy MakeShipDummy(IPlayerData playerData, int shipId)
        {
            var state = playerData.Read<StateShip>($"ships/{shipId}");

            if (state == null)
            {
                return null;
            }

            if (state.Battles == 0)
            {
                return null;
            }

            var data = App.Backend.Ships[shipId];

            var ship = MakeShipDummy(playerData, data, state, shipId);

            return ship;
        }

        /// <summary>
        /// Copies the entity's combat parts as they are and takes the descriptive data from the
        /// backend by entity.Id. Because the state is a fresh StateShip, Battles becomes -1 and
        /// flag and skin data come from that new object.
        /// </summary>
        public static ShipDummy MakeShipDummy(IPlayerData player, PhotonPlugin.Common.ShipEntity entity)
        {
            var data = App.Backend.Ships[entity.Id];

            var ship = new ShipDummy()
            {
                Id = entity.Id
            };

            ship.Hull = entity.Hull;
            ship.Handweel = entity.Handweel;
            ship.Sail = entity.Sail;
            ship.Main = entity.Main;
            ship.Support = entity.Support;
            ship.FiringSectors = data.FiringSectors;

            FillShipDummy(data, new StateShip() {Battles = -1}, ship);

            return ship;
        }

        /// <summary>
        /// Copies only counters, cosmetics and static descriptive fields. Combat values are filled
        /// elsewhere.
        /// </summary>
        static void FillShipDummy(WarshipData data, StateShip state, ShipDummy ship)
        {
            ship.Battles = state.Battles;
            ship.Flags = state.Flags;
            ship.Skins = state.Skins;
            ship.Flag = state.Flag;
            ship.Skin = state.Skin;
            ship.Template = data.Template;
            ship.SpeedReaction = data.SpeedReaction;
            ship.TurnReaction = data.TurnReaction;
            ship.Mass = data.Mass;
            ship.Category = data.Category;
            ship.Rank = data.Rank;
            ship.Name = data.Name;
            ship.Info = data.Info;
            ship.Gunbattery = data.Main.Gunbattery;
            ship.SupportCount = data.Support.Count;
        }

        /// <summary>
        /// Fills descriptive fields, then combat stats through FillShip. Flag and skin effects are
        /// not applied on this path.
        /// </summary>
        static ShipDummy MakeShipDummy(IPlayerData player, WarshipData data, StateShip state, int id)
        {
            var ship = new ShipDummy
            {
                Id = id
            };

            FillShipDummy(data, state, ship);

            BattleEntityBuilder.FillShip(player, data, state, ship);

            return ship;
        }
    }
}
