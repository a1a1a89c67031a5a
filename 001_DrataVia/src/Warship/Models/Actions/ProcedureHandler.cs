/*
 * Refills a recoverable player resource up to its maximum for a price. It loads the procedure and
 * the resource definition from static data, computes the missing amount, and pays a price scaled
 * through RatioPriceWrapper. The resource is changed only after a successful payment, and the new
 * value is reported under the resource path.
 */
using System.Collections.Generic;
using Common.Models;
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Warship.Models.Data.Procedure;
using Warship.Models.Wrapper;

namespace Warship.Models.Actions
{
    class ProcedureHandler
    {
        public ProcedureHandler()
        {

        }

        public ITransactionResult RestoreResource(IPlayerData player, string procedureId, string resourceName)
        {
            var procedure = player.StaticData.Read<RestoreMoraleData>("procedures/" + procedureId);
            var resourcePath = "resources/" + resourceName;
            var resource = player.StaticData.Read<Common.Models.CommonResources.RecoveryResource>(resourcePath);
            var addValue = resource.Maximum - resource.GetValue(player);

            if (addValue <= 0)
            {
                return new TransactionResult(false, "You have maximum amount of this resource already", null);
            }

            var addMax = resource.Maximum - resource.Default;
            var wrapper = new RatioPriceWrapper(procedure.Price);
            // Ratio is the full recoverable range over the missing amount: Maximum 10, Default 0
            // and current 5 give addValue 5 and ratio 10 / 5 = 2.
            var ratio = (double)addMax / (double)addValue;
            var res = (TransactionResult)wrapper.Pay(player, ratio);

            if (!res.Success)
            {
                return res;
            }

            resource.Change(player, addValue);
            var res2 = new TransactionResult(true, new Dictionary<string, object>() { { resourcePath, resource.GetValue(player) } }, string.Empty, null);
            return res + res2;
        }
    }
}
