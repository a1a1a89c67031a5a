/*
 * Root of the action tree. It registers every top-level branch and holds account-wide actions:
 * renaming, applying inbox messages and selecting the current ship. Renaming and messages ask the
 * server first and apply locally only on success. Ship selection runs locally without a remote
 * call.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Builders;
using Warship.Models.Handlers;
using Warship.Models.Messages;
using Warship.Models.State.ShipState;
using StaticSource = Common.Models.Data.ICommonData;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Actions
{
    public class RootActions : ActionNode
    {
        public AchievementsAction Achievements { get; set; }
        public TopsAction  Tops  { get; set; }
        public BattleActions        Battle       { get; set; }
        public ShipsActions         Ships        { get; set; }
        public MarketActions        Market       { get; set; }
        public ChestsActions        Chests       { get; set; }
        public ProceduresActions    Procedures   { get; set; }
        public AwardsActions        Awards       { get; set; }
        public SkinActions          Skins        { get; set; }

        public RootActions()
        {
            // An empty name keeps the root from adding a segment to paths bubbling up from its
            // branches.
            Name = "";

            // Each call wires the child's events to this root, and the property keeps a typed
            // reference for callers.
            Ships = AddNode<ShipsActions>("ships");
            Market = AddNode<MarketActions>("market");
            Chests = AddNode<ChestsActions>("chests");
            Procedures = AddNode<ProceduresActions>("procedures");
            Awards = AddNode<AwardsActions>("awards");
            Battle = AddNode<BattleActions>("battle");
            Skins = AddNode<SkinActions>("skins");
            Tops = AddNode<TopsAction>("tops");
            Achievements = AddNode<AchievementsAction>("achievements");
        }

        public void ChangeName(IPlayerData player, string newName, System.Action<ITransactionResult> callback) 
        {
            // Starts from the default TransactionResult. It is always replaced before callback
            // runs, because RemoteCall's reply is assigned first.
            ITransactionResult result = new TransactionResult();

            RemoteCall("change_name", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    result = ChangeNameImpl(player, newName);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, newName);
        }

        /// <summary>
        /// Rejects a null or empty name and any name over 70 characters. A 70-character name passes
        /// and a 71-character one fails. Otherwise it stores the name under "name".
        /// </summary>
        internal ITransactionResult ChangeNameImpl(IPlayerData player, string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                return new TransactionResult(false, "Not variant");
            }

            if (newName.Length > 70)
            {
                return new TransactionResult(false, "Too long name");
            }

            return player.Update("name", newName);
        }

        public void ApplyMessages(IPlayerData player, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("apply_messages", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    result = ApplyMessagesImpl(player);
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Fails with "No messages" on a null or empty list. Otherwise it applies each message in
        /// stored order and merges the results.
        /// </summary>
        internal ITransactionResult ApplyMessagesImpl (IPlayerData player)
        {
            var messages = player.Read<List<Message>>("messages");

            if (messages == null || messages.Count == 0)
            {
                return new TransactionResult(false, "No messages");
            }

            var result = new TransactionResult(true);

            foreach (var message in messages)
            {
                // The cast requires each message's Apply to return a TransactionResult instance.
                result += (TransactionResult)message.Apply(player);
            }

            // Clearing the list means applied messages are not applied a second time.
            player.Update("messages", new List<Message>());

            return result;
        }

        /// <summary>
        /// Makes no remote call. The result is set to success, so ChangeShipImpl always runs and
        /// its result goes to callback.
        /// </summary>
        public void ChangeShip(IPlayerData player, int shipId, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result;

            result = new TransactionResult(true);

            if (result.Success)
            {
                result = ChangeShipImpl(player, shipId);
            }

            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// A ship can be selected only if it exists under "ships/{id}". Otherwise the player gets a
        /// failure message.
        /// </summary>
        ITransactionResult ChangeShipImpl(IPlayerData player, int shipId)
        {
            var stateShip = player.Read<StateShip>($"ships/{shipId}");

            if (stateShip == null)
            {
                return new TransactionResult(false, "You should buy ship to select it");
            }

            // The transaction ignores the previous value and writes shipId to "currentShip".
            return player.Transaction<int?>("currentShip", (int? _) => shipId);
        }
    }
}
