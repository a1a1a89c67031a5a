/*
 * Turns a player's battle actions into operations or events for the dispatcher, checking them
 * against the world state first where needed. Choosing a ship, entering and readiness are sent
 * straight on as operations; consuming and shooting are applied to the player entity and
 * dispatched only on success; hits are dispatched, validated, applied as damage and then passed to
 * an overridable health hook.
 */
using System;
using System.Collections.Generic;

using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using Warship.PhotonPlugin.Client.Contracts.Operations;

using Warship.Runtime.Utils;
using Warship.Runtime.Entity;
using DrataVia;

namespace Warship.Runtime.Controllers
{
    public class ActionController
    {
        public IEventDispatcher Events { get; private set; }
        public WorldEntity World { get; private set; }

        public ActionController(WorldEntity world, IEventDispatcher dispatcher)
        {
            World = world;
            Events = dispatcher;
        }
        public void ChosenShip(byte playerId, byte chosenShipId)
        {
            Events.SendOperation(6,
                new ChosenOperation {
                    ChosenShipId = chosenShipId
                });
        }
        public void Entered(byte playerId, string battleToken)
        {
            // Any exception while sending is reported to analytics with its base exception text,
            // message and stack trace, then flushed at once; it is not rethrown.
            try
            {
                Events.SendOperation(4,
                    new EnteredOperation
                    {
                        PlayerId = playerId,
                        BattleToken = battleToken
                    });
            }
            catch (Exception e)
            {
                var exceptionMessage = e.GetBaseException().ToString();
                var stackTrace = e.Message + " " + e.StackTrace;
                App.Analytics?.DebugEvent("ENTERED EXCEPTION", new Dictionary<string, object>
                {
                    ["message"] = exceptionMessage,
                    ["stackTrace"] = stackTrace
                });
                App.Analytics?.ForceSend();
            }
        }
        public void Ready(byte playerId)
        {
            Events.SendOperation(3,
                new ReadyOperation
                {
                    PlayerId = playerId
                });
        }
        public virtual bool Consume(byte playerId, ConsumeType consume)
        {
            var player = World.GetPlayer(playerId);
            // The consumable is applied to the world first, and the event goes out only if that
            // succeeds.
            if (!player.ApplyConsume(World, consume)) return false;
            Events.Consume(playerId, consume);
            return true;
        }
        public virtual bool Shoot(byte playerId, Broadside broadside, CannonballType ammo)
        {
            var player = World.GetPlayer(playerId);
            if (!player.IsAlive) return false;

            // The shot is recorded from World.Now until Now plus the cannonball's lifetime for
            // this ammo and ship.
            bool hitable = player.Shoot(broadside, ammo, World.Now, World.Now + CannonballHelper.GetTtl(World.Cannonballs, ammo, player.Ship));
            if (hitable) Events.Shoot(playerId, broadside, ammo);
            return hitable;
        }
        public void Hit(byte playerId, byte targetPlayerId, PartType part, short distance, CannonballType ammo)
        {
            // The hit event is sent before any check, so it goes out even for hits that are then
            // ignored.
            Events.Hit(playerId, targetPlayerId, part, distance, ammo);
            var player = World.GetPlayer(playerId);
            if (player == null) return;

            // Only hull hits are gated by CanHit; a sail hit lets the ball fly on, so it spends no shot.
            if (part == PartType.Hull && !player.CanHit(ammo, part, World.Now)) return;


            var targetPlayer = World.GetPlayer(targetPlayerId);
            if (targetPlayer == null) return;
            if (!targetPlayer.IsAlive) return;
            if (player.Team == targetPlayer.Team) return;
            // A sail already at zero health takes no further sail damage.
            if (part == PartType.Sail && targetPlayer.Ship.Sail.GetHealth(World.Now) <= 0) return;
            Hit(player, targetPlayer, part, distance, ammo);
            // UpdateHealth does nothing here; a subclass can override it to act after the damage
            // is applied.
            UpdateHealth(playerId, targetPlayerId, part, player, targetPlayer.Ship);
        }
        protected virtual void UpdateHealth(byte playerId, byte targetId, PartType part, PlayerEntity player, ShipEntity target)
        {
        }
        bool Hit(PlayerEntity player, PlayerEntity targetPlayer, PartType part, short distance, CannonballType ammo)
        {
            var mainMult = CannonballHelper.GetMainRatio(World.Cannonballs, ammo, part);
            var distMult = CannonballHelper.GetDistanceRatio(World.Cannonballs, ammo, player.Ship, distance);
            // Damage scales by the ammo's ratio for the part hit times its distance ratio, both
            // taken from the cannonball table.
            mainMult *= distMult;
            int damage = player.GetDamage(ammo, mainMult);
            var harm = new Harm(World.Now, damage);
            // When TakeDamage returns true no kill is counted; otherwise the shooter's kill
            // statistic rises by one.
            if (targetPlayer.TakeDamage(part, harm)) return false;
            player.Statistics.Kills++;
            return true;
        }
    }
}
