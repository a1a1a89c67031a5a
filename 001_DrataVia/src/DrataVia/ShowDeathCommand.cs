/*
 * Shows the death screen and finishes when EventLogic.DefeatBattleResult is raised.
 */
using Common;
using UnityEngine;

namespace DrataVia
{
    public class ShowDeathCommand : Command
    {
        public override void DoCommand()
        {
            Debug.Log("ShowDeathCommand");
            // Subscribing before ShowDeath catches the event even if it is raised during that
            // call.
            App.EventsManager.Subscribe(EventLogic.DefeatBattleResult, OnDefeatBattleResult);
            App.UI.ShowDeath();
        }

        private void OnDefeatBattleResult(object sender, System.EventArgs e)
        {
            App.EventsManager.UnSubscribe(EventLogic.DefeatBattleResult, OnDefeatBattleResult);
            OnDoneCommand();
        }
    }
}
