/*
 * Abstract resource description with a storage path, a maximum and a default; unlike Resource, its
 * Change returns a transaction result.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.CommonResources
{
    public abstract class ResourceData
    {
        public string Path { get; set; }
        public int Maximum { get; set; }
        public int Default { get; set; }

        public abstract int GetValue(IPlayerData player);
        public abstract ITransactionResult Change(IPlayerData player, int count);
    }
}
