/*
 * Despawns every ship held by App.PlayersHolder, then completes synchronously.
 */
using Common;

namespace DrataVia
{
    public class HideAllShipsCommand : Command
    {
        public override void DoCommand()
        {
            App.PlayersHolder.DespawnAllShips();
            OnDoneCommand();
        }
    }
}
