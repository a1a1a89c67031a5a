/*
 * A capped counter stored as a nullable integer at Path; reads treat a missing value as zero, and
 * changes add the increment in the player's transaction.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    public class MaxCounter : Counter
    {
        public int Maximum { get; set; }
        public string Path { get; set; }

        public override int GetValue(IPlayerData player)
        {
            var count = player.Read<int?>(Path);
            return count ?? 0;
        }

        public override ITransactionResult Change(IPlayerData player, int increment)
        {
            return player.Transaction<int?>(Path,
                value =>
                {
                    // A missing value counts as zero.
                    int? count = (value ?? 0) + increment;
                    // A total below zero returns null in place of a count: with 3 stored, an
                    // increment of -5 gives -2, so no new count is returned.
                    if (count < 0)
                    {
                        count = null;
                        return count;
                    }

                    // Capped at Maximum, so a rise past it is lost.
                    return count > Maximum ? Maximum : count;
                });
        }
    }
}
