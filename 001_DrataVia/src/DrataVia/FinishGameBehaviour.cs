/*
 * Queues the end-of-match sequence: sinking animation, a 0.2-second wait, the reward screen on
 * Victory or the death screen on Defeat, then hiding all ships and returning to the menu.
 */
using Common;

namespace DrataVia
{
    public class FinishGameBehaviour : IBehaviour
    {
        public void Handle()
        {
            var procSequence = new ProcSequenceCommands();

            procSequence.AddCommand(new ShowAnimationShipDead());
            procSequence.AddCommand(new WaitCommand(0.2f));
            // App.Match.Result is read once, when Handle builds the queue; a result that is
            // neither Victory nor Defeat adds no screen.
            if (App.Match.Result == BattleResult.Victory)
            {
                procSequence.AddCommand(new ShowRewardCommand());
            }
            else if (App.Match.Result == BattleResult.Defeat)
            {
                procSequence.AddCommand(new ShowDeathCommand());
            }
            procSequence.AddCommand(new HideAllShipsCommand());
            procSequence.AddCommand(new GotoMenuCommand());
            procSequence.StartExecute();
        }
    }
}
