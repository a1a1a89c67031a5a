/*
 * Abstract base for a resource that is read and changed against one player's data.
 */
using Common.Models.Data;

namespace Common.Models.CommonResources
{
    public abstract class Resource
    {
        public abstract int GetValue(IPlayerData player);
        public abstract void Change(IPlayerData player, int count);
    }
}
