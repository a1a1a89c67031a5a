/*
 * Queues and starts only two steps, hiding all ships and returning to the menu, with no room,
 * camera or reward steps.
 */
using Common;
using UnityEngine;
using Warship.Models.State;

namespace DrataVia
{
    public class TechnicalDisconnect : IBehaviour
    {
        public void Handle()
        {
            var procSequence = new ProcSequenceCommands();
            procSequence.AddCommand(new HideAllShipsCommand());
            procSequence.AddCommand(new GotoMenuCommand());
            procSequence.StartExecute();
        }
    }
}
