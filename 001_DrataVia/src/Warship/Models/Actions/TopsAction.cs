/*
 * Runs the init and enter steps for a named top. Each sends a remote call with the top name and
 * false, and only on a successful reply runs its local step. The callback, if given, receives that
 * local result, or else the server's reply.
 */
using System;
using Common.Models.Results;
using Common.Models.Data;
using DrataVia;

namespace Warship.Models.Actions
{
    public class TopsAction : ActionNode
    {
        public void Init(IPlayerData player, string topName, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult();

            RemoteCall("init", false, call =>
            {
                result = (ITransactionResult)call;
                if (result.Success)
                    result = InitImpl(player, topName);
                callback?.Invoke(result);
            }, topName);
        }

        internal static ITransactionResult InitImpl(IPlayerData player, string topName)
        {
            var data = App.Backend.TopsData[topName];

            // A true result from Check counts as failure here. The method stops before GetValue
            // and reports failure.
            if (data.Check(player))
                return new TransactionResult(false, $"Top {topName} Check Failure");

            // The return value is discarded; only the effect of GetValue on the player matters.
            data.GetValue(player);

            return new TransactionResult(true, $"Top {topName} Check Success");
        }

        public void Enter(IPlayerData player, string topName, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);
            RemoteCall("enter", false, call =>
            {
                result = (ITransactionResult)call;
                if (result.Success)
                    result = EnterImpl(player, topName);
                callback?.Invoke(result);
            }, topName);
        }

        static ITransactionResult EnterImpl(IPlayerData player, string topName)
        {
            // The bool from player.Tops.Enter becomes the result's success flag.
            return new TransactionResult(player.Tops.Enter(player, topName));
        }
    }
}
