/*
 * Loads the battle map and completes when the load callback fires.
 */
using Common;

namespace DrataVia
{
    public class LoadBattleCommand : Command
    {
        public override void DoCommand()
        {
            App.LoadMapBattle(OnDoneCommand,false);
        }
    }
}
