/*
 * Shows the new-level window when the UI reports a new level, and otherwise finishes at once. For
 * a new level, it first records the player's gold, silver and points to analytics. It then waits
 * for the window to close.
 */
using Common;
using UnityEngine;
using System;
using Warship.Models.State;

namespace DrataVia
{
    public class ShowLevelUpCommand : Command
    {
        public override void DoCommand()
        {
            Debug.Log($"ShowLevelUpCommand: Is it LevelUp already? {App.UI.IsNewLevel()}");
            if (!App.UI.IsNewLevel())
            {
                OnDoneCommand();
                return;
            }
       
            var money = App.Backend.PlayerData.Player.Money;
            AnalyticsData.NewLevel(money.Gold, money.Silver, money.Point);
            
            TryShowNewLevel();
        }

        private void TryShowNewLevel()
        {
            // tmp is declared before it is assigned so the handler can remove itself from Closed.
            // It then raises EventLogic.NewLevel and finishes the command.
            EventHandler tmp = null;
            tmp = delegate (object a, EventArgs b)
            {
                App.UI.NewLevel.Closed -= tmp;
                App.EventsManager.Raise(EventLogic.NewLevel);
                OnDoneCommand();
            };
            App.UI.NewLevel.Closed += tmp;
            Debug.Log("ShowLevelUpCommand: App.UI.TryShowNewLevel()");
            App.UI.TryShowNewLevel();
        }

        private void OnTutorialDone(object sender, EventArgs e)
        {
            App.TutorialHandler.TutorialDone -= OnTutorialDone;
            TryShowNewLevel();
        }
    }
}
