/*
 * Holds the sequence while the UI is in spectator mode and finishes when that mode ends.
 * Completion comes from the UI leaving the Spectator state, an ExitFromBattle or
 * ExitFromBattleByGameClose event, or a Photon disconnect. When the UI is not in spectator mode,
 * it finishes at once.
 */
using System;
using Common;

namespace DrataVia
{
    public class ShowSpectatorCommand : Command
    {
        public override void DoCommand()
        {
            if (App.UI.State == UIRoot.UIState.Spectator)
            {
                App.UI.StateChanged += OnStateChanged; 
                App.EventsManager.Subscribe(EventLogic.ExitFromBattle, Done);
                App.EventsManager.Subscribe(EventLogic.ExitFromBattleByGameClose, Done);
                App.Net.DisconnectedFromPhoton += OnDisconnected;
            }
            else
            {
                Done(null,null);
            }
        }

        /// <summary>
        /// A change into Spectator is ignored; any other new state ends the command.
        /// </summary>
        private void OnStateChanged(object sender, EventArgsGeneric<UIRoot.UIState> e)
        {
            if (e.Object1 != UIRoot.UIState.Spectator) Done(null,null);
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            Done(null,null);
        }

        /// <summary>
        /// The UI and network handlers and the two EventsManager subscriptions are removed here.
        /// </summary>
        private void Done(object sender,EventArgsGeneric<object[]> e)
        {
            App.UI.StateChanged -= OnStateChanged;
            App.EventsManager.UnSubscribe(EventLogic.ExitFromBattle, Done);
            App.EventsManager.UnSubscribe(EventLogic.ExitFromBattleByGameClose, Done);
            App.Net.DisconnectedFromPhoton -= OnDisconnected;
            OnDoneCommand();
        }
    }
}
