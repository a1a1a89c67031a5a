/*
 * Leaves the battle by queuing, in order, leaving the Photon room, hiding all ships,
 * deinitialising the camera and returning to the menu, then starting the sequence.
 */
using Common;
using Warship.Models.State;

namespace DrataVia
{
    public class ExitFromBattleBehaviour : IBehaviour
    {
        public void Handle()
        {
            UnityEngine.Debug.Log("ExitFromBattleBehaviour Handle()");

            var procSequence = new ProcSequenceCommands();
            procSequence.AddCommand(new LeaveRoomCommand());
            procSequence.AddCommand(new HideAllShipsCommand());
            procSequence.AddCommand(new DeinitCameraCommand());
            procSequence.AddCommand(new GotoMenuCommand());
            procSequence.StartExecute();
        }
    }
}
