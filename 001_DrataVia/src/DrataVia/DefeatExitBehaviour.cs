/*
 * Queues and starts the exit-after-defeat sequence: reward screen, hiding all ships, a one-second
 * wait, camera deinit, then the return to the menu, in that order.
 */
using Common;
using DrataVia;
using UnityEngine;
using Warship.Models.State;

namespace DrataVia
{
    public class DefeatExitBehaviour : IBehaviour
    {
        private ProcSequenceCommands _proc;

        public void Handle()
        {
            _proc = new ProcSequenceCommands();

            _proc.AddCommand(new ShowRewardCommand());
            _proc.AddCommand(new HideAllShipsCommand());
            _proc.AddCommand(new WaitCommand(1f));
            _proc.AddCommand(new DeinitCameraCommand());
            _proc.AddCommand(new GotoMenuCommand());
            _proc.StartExecute();
        }
    }
}
