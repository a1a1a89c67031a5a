/*
 * Completes the step the first time the InMenu event is raised, removing its own handler. Release
 * removes the handler as well in case the step ends some other way.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep15 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {
            base.Initialize(data);
            App.EventsManager.Subscribe(EventLogic.InMenu,OnInMenu);
        }

        private void OnInMenu(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.InMenu,OnInMenu);
            Done();
        }

        public override void Release()
        {
            base.Release();
            App.EventsManager.UnSubscribe(EventLogic.InMenu, OnInMenu);
        }
    }
}
