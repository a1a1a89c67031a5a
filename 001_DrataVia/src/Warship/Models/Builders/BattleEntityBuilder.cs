/*
 * Builds the battle-time model of ships. For the player, it reads the owned ship's state and
 * upgrade levels, indexes the backend ship tables by those levels, then applies flag and skin
 * effects. For bots, it picks random levels inside each bot's ranges. MakeBattleData bundles a
 * generated bot fleet with backend cannonball, consumable, map and mode data. FillShip is shared
 * with ShipDummyBuilder, so changes to it affect both builders.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using DrataVia;
using Warship.Models.Data.Awards;
using Warship.Models.Data.Ship;
using Warship.Models.State;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Common;
using Warship.Runtime.Data;
using Warship.Runtime.Data.Map;
using Warship.Runtime.IO;

namespace Warship.Models.Builders
{
    public static class BattleEntityBuilder
    {
        /// <summary>
        /// Ship is null when the player has no such ship or it has no battles.
        /// </summary>
        public static BattleInput MakeBattleInput(IPlayerData playerData, Warship.Models.State.Player player, int shipId)
        {
            var shipEntity = BattleEntityBuilder.MakeShipEntity(playerData, shipId);

            var battleInput = new BattleInput
            {
                Ship = shipEntity,
                Ammo = player.Ammo,
                Consumables = player.Consumables,
                Buffs = player.Buffs
            };

            return battleInput;
        }

        /// <summary>
        /// Random.Next excludes the upper bound, so Min 0 and Max 3 yield 0, 1 or 2. It throws
        /// ArgumentOutOfRangeException when Min is greater than Max.
        /// </summary>
        private static int GetRandom(System.Random rnd, Data.Bot.BotPartData part)
        {
            var value = rnd.Next(part.Min, part.Max);
            return value;
        }

        /// <summary>
        /// Any failure is rethrown as a new exception whose message carries the bot ship id, the
        /// original message and the stack trace.
        /// </summary>
        private static ShipEntity GenerateShip(Common.Models.Data.ICommonData handbook, Data.Bot.BotShipData bot)
        {
            try
            {
                var rnd = new System.Random();

                // Main and support are passed as functions, so every call draws a fresh level.
                // Hull, sail and handweel are drawn once each.
                return BattleEntityBuilder.MakeBotShipEntity(handbook, bot.Ship, () => GetRandom(rnd, bot.Main),
                    () => GetRandom(rnd, bot.Support),
                    GetRandom(rnd, bot.Hull),
                    GetRandom(rnd, bot.Sail),
                    GetRandom(rnd, bot.Handweel));
            }
            catch (System.Exception e)
            {
                throw new System.Exception($"shipId: {bot.Ship}; {e.Message}; {e.StackTrace}");
            }
        }

        /// <summary>
        /// Produces one team list for each of four categories, each sized by mode.Fleet[category].
        /// Fleet {2, 0, 1, 0} gives lists of 2, 0, 1 and 0 ships. mode.Fleet needs at least four
        /// entries.
        /// </summary>
        private static List<List<FleetItemData>> GenerateFleet(ICommonData staticData, BattleModeData mode)
        {
            var handbook = DrataVia.App.Backend.Bots;
            var res = new List<List<FleetItemData>>();

            for (var category = 0; category < 4; category++)
            {
                var team = new List<FleetItemData>();

                for (var shipId = 0; shipId < mode.Fleet[category]; shipId++)
                {
                    // Every ship in a category uses the same bot template, handbook[category].
                    // They differ only in their random levels.
                    var botship = handbook[category];
                    var ship = new FleetItemData();
                    ship.Accuracy = botship.Accuracy;
                    ship.Category = botship.Category;
                    ship.Ship = BattleEntityBuilder.GenerateShip(staticData, botship.Ship);
                    team.Add(ship);
                }

                res.Add(team);
            }

            return res;
        }

        /// <summary>
        /// Looks up the mode and map by id in the backend, and generates a new random fleet on
        /// every call.
        /// </summary>
        public static BattleDataResponse MakeBattleData(ICommonData staticData, int mapId, int modeId)
        {
            BattleModeData mode = DrataVia.App.Backend.Modes[modeId];
            var fleet = GenerateFleet(staticData, mode);

            var battleData = new BattleDataResponse
            {
                Cannonballs = DrataVia.App.Backend.CannonballTypes,
                Consumables = DrataVia.App.Backend.Consumables,
                Map = DrataVia.App.Backend.Maps[mapId],
                Mode = mode,
                Fleet = fleet
            };

            return battleData;
        }

        /// <summary>
        /// hull, sail and handweel index that part's level table directly. Only the Ft36 main and
        /// Ft8 support cannons are used.
        /// </summary>
        public static ShipEntity MakeBotShipEntity(ICommonData StaticData, int shipId, System.Func<int> main,
            System.Func<int> support, int hull, int sail, int handweel)
        {
            var handbookData = DrataVia.App.Backend.Ships;

            var shipData = handbookData[shipId];

            var ship = new ShipEntity
            {
                Hull = makeHullDummy(shipData.Hull[hull]),
                Handweel = makeHandweelDummy(shipData.Handweel[handweel])
            };

            ship.Sail = new SailEntity
            {
                Durability = shipData.Sail[sail].Durability,
                MaxSpeed = shipData.Sail[sail].MaxSpeed
            };

            // Range, damage and reload each call main() separately, so they can get different
            // levels. The same holds for support() below.
            var mainRangeData = shipData.Main.Ft36.Range[main()];

            ship.Main = new MainEntity
            {
                MaxRange = mainRangeData.Maximum,
                EffectiveRange = mainRangeData.Effective,
                Damage = shipData.Main.Ft36.Damage[main()].Value,
                Reload = shipData.Main.Ft36.Reload[main()].Value
            };

            var supportRangeData = shipData.Support.Ft8.Range[support()];

            ship.Support = new SupportEntity()
            {
                MaxRange = supportRangeData.Maximum,
                EffectiveRange = supportRangeData.Effective,
                Damage = shipData.Support.Ft8.Damage[support()].Value,
                Reload = shipData.Support.Ft8.Reload[support()].Value / shipData.Support.Count
            };

            ship.Id = shipId;
            ship.Category = shipData.Category;
            ship.FiringSectors = shipData.FiringSectors;

            return ship;
        }

        /// <summary>
        /// Returns null when the ship is not in the player's state or has 0 battles. Otherwise it
        /// builds the ship from state and backend data.
        /// </summary>
        public static ShipEntity MakeShipEntity(IPlayerData playerData, int shipId)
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

            var data = DrataVia.App.Backend.Ships[shipId];
            var ship = BuildShipEntity(playerData, data, state);

            ship.Id = shipId;
            ship.Category = data.Category;

            return ship;
        }

        /// <summary>
        /// Effects are applied after filling. In the opposite order, FillShip would overwrite the
        /// values the effects changed.
        /// </summary>
        static ShipEntity BuildShipEntity(IPlayerData player, WarshipData data, StateShip state)
        {
            var ship = new ShipEntity();
            FillShip(player, data, state, ship);
            ApplyShipEffects(player, ship, state);

            return ship;
        }

        static void ApplyShipEffects(IPlayerData player, ShipEntity ship, StateShip state)
        {
            ApplyEffects(player, state, ship);
        }

        /// <summary>
        /// Takes object so the effect classes can work on any ship model. The flag and skin are
        /// looked up by the state's current Flag and Skin, and a null Effect is skipped.
        /// </summary>
        public static void ApplyEffects(IPlayerData player, StateShip state, object obj)
        {
            var flagEffect = App.Backend.EffectsData.Flags[state.Flag].Effect;

            if (flagEffect != null)
            {
                flagEffect.Apply(obj);
            }

            var skinEffect = App.Backend.EffectsData.Skins[state.Skin].Effect;

            if (skinEffect != null)
            {
                skinEffect.Apply(obj);
            }
        }

        /// <summary>
        /// Each part's level comes from GetLevel on its state and indexes the matching backend
        /// level table. The ship can be a ShipEntity or a ShipDummy.
        /// </summary>
        internal static void FillShip(IPlayerData player, WarshipData data, StateShip state, ShipEntity ship)
        {
            ship.FiringSectors = data.FiringSectors;

            var hullLevel = state.Hull.GetLevel(player);
            ship.Hull = makeHullDummy(data.Hull[hullLevel]);

            var handweelLevel = state.Handweel.GetLevel(player);
            ship.Handweel = makeHandweelDummy(data.Handweel[handweelLevel]);

            // Only the exact value "ft42" selects the Ft42 cannons. Any other value, including
            // null, falls back to Ft36.
            if (state.Main.Installed == "ft42")
            {
                ship.Main = makeMain(player, state.Main.Ft42, data.Main.Ft42);
            }
            else
            {
                ship.Main = makeMain(player, state.Main.Ft36, data.Main.Ft36);
            }

            // Likewise, only "ft14" selects Ft14, and everything else uses Ft8. The backend's gun
            // Count is passed either way.
            if (state.Support.Installed == "ft14")
            {
                ship.Support = makeSupport(player, state.Support.Ft14, data.Support.Ft14, data.Support.Count);
            }
            else
            {
                ship.Support = makeSupport(player, state.Support.Ft8, data.Support.Ft8, data.Support.Count);
            }

            ship.Sail = makeSailDummy(player, state.Sail, data.Sail);
        }


        static HandweelEntity makeHandweelDummy(HandweelLevelData levelData)
        {
            return new HandweelEntity
            {
                TurnTime = levelData.TurnTime
            };
        }

        static HullEntity makeHullDummy(HullLevelData levelData)
        {
            return new HullEntity
            {
                Health = levelData.Health
            };
        }

        static SailEntity makeSailDummy(IPlayerData player, LevelState sail, SailData data)
        {
            var levelData = data[sail.GetLevel(player)];

            return new SailEntity
            {
                Durability = levelData.Durability,
                MaxSpeed = levelData.MaxSpeed
            };
        }

        /// <summary>
        /// Range, damage and reload each use their own upgrade level from the cannon state.
        /// </summary>
        static MainEntity makeMain(IPlayerData player, CannonState cannonState, CannonData data)
        {
            var main = new MainEntity();

            var levelData = data.Range[cannonState.Range.GetLevel(player)];
            main.MaxRange = levelData.Maximum;
            main.EffectiveRange = levelData.Effective;

            main.Damage = data.Damage[cannonState.Damage.GetLevel(player)].Value;
            main.Reload = data.Reload[cannonState.Reload.GetLevel(player)].Value;

            return main;
        }

        static SupportEntity makeSupport(IPlayerData player, CannonState cannonState, CannonData data, int count)
        {
            var support = new SupportEntity();
            var rangeData = data.Range[cannonState.Range.GetLevel(player)];

            support.MaxRange = rangeData.Maximum;
            support.EffectiveRange = rangeData.Effective;
            support.Damage = data.Damage[cannonState.Damage.GetLevel(player)].Value;
            // Same division as in MakeBotShipEntity, giving the reload per support gun.
            support.Reload = data.Reload[cannonState.Reload.GetLevel(player)].Value / count;

            return support;
        }
    }
}
