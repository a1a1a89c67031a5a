/*
 * When the step starts, opens the Port tab with the ship named Dover selected, then completes when
 * the UI switches to the Workshop state. Single throws unless exactly one backend ship is named
 * Dover. Other UI states are ignored.
 */
using System;
using System.Linq;
using UnityEngine;
using Warship.Models.Data.Ship;

namespace DrataVia
{
    public class TutorialStep19 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.UI.StateChanged += OnStateChanged;
        }

        public override void OnStart()
        {
            Debug.LogWarning("Forcing Port and Dover in it!");
            App.UI.MainMenu.shipsPanel.ForceTab(MainMenuTabs.TabsIndex.Port);
            App.UI.MainMenu.shipsPanel.ForceToggleItem(App.Backend.Ships.Single(ship=>ship.Name == "Dover").Id);
        }

        private void OnStateChanged(object sender, EventArgsGeneric<UIRoot.UIState> e)
        {
            if (e.Object1 == UIRoot.UIState.Workshop)
                Done();  
        }

        public override void Release()
        {
            App.UI.StateChanged -= OnStateChanged;
        }
    }
}
