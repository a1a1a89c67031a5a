/*
 * Ends the whole tutorial if the backend already has ship 24, returning before base.Initialize and
 * before subscribing. Otherwise the step completes when the UI enters the NewShipYard state.
 * Release removes the StateChanged handler on either path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using static DrataVia.MainMenuTabs;
using static DrataVia.Player;
using static DrataVia.UIRoot;

namespace DrataVia
{
    public class TutorialStep25 : TutorialStep
    {
        public override void Initialize(TutorialStepData data)
        {            
            if (App.Backend.HasShip(24))
            {
                App.TutorialHandler.CloseAllTutorial();                
                return;
            }

            base.Initialize(data);
            App.UI.StateChanged += OnStateChanged;
        }

        private void OnStateChanged(object sender, EventArgsGeneric<UIRoot.UIState> e)
        {
            if (e.Object1 == UIRoot.UIState.NewShipYard)
            {
                Done();
            }
        }

        public override void Release()
        {            
            App.UI.StateChanged -= OnStateChanged;
        }
    }
}
