/*
 * Queues and starts the victory sequence: reward screen, hiding all ships, camera deinit and the
 * return to the menu, the same steps DefeatBehaviour runs without withdead.
 */
using Common;

namespace DrataVia
{
    public class VictoryBehaviour : IBehaviour
    {
        private ProcSequenceCommands _proc;

        public void Handle()
        {
            _proc = new ProcSequenceCommands();

            _proc.AddCommand(new ShowRewardCommand());
            _proc.AddCommand(new HideAllShipsCommand());
            _proc.AddCommand(new DeinitCameraCommand());
            _proc.AddCommand(new GotoMenuCommand());
            _proc.StartExecute();
        }
    }
}
