/*
 * Moves the camera back to the menu slot and runs the reward screens, finishing once the reward is
 * collected and applied. Outside tutorial step_14, the reward table is shown first and
 * SkipAdditionalReward leads on to the reward screen. At step_14, the reward screen is shown
 * directly. Each handler unsubscribes itself before the next subscription, so each stage runs
 * once.
 */
using Common;
using UnityEngine;
using System;


namespace DrataVia
{
    public class ShowRewardCommand : Command
    {
        public override void DoCommand()
        {
            Debug.Log("REWARD");
            App.EventsManager.Subscribe(EventLogic.SkipAdditionalReward, SkipAdditionalReward);
            App.ObserveCamera.Deinit();
            Boot.ReturnCam();

            App.MenuCamera.Deinit();
            Boot.PlaceCam(App.MenuCamera.CamSlot.transform);
            App.MenuCamera.Init(App.MenuCamera.CamSlot.position);

            if (App.TutorialProgress.CurrentStep != TutorialEnums.step_14)
            {	
                App.UI.ShowTableReward(true);
            }
            else
            {
                App.EventsManager.UnSubscribe(EventLogic.SkipAdditionalReward, SkipAdditionalReward);
                App.EventsManager.Subscribe(EventLogic.CollectReward, OnCollectReward);
                App.UI.ShowReward();
            }
        }

        private void SkipAdditionalReward(object sender, EventArgsGeneric<object[]> e)
        {
            App.EventsManager.UnSubscribe(EventLogic.SkipAdditionalReward, SkipAdditionalReward);
            App.EventsManager.Subscribe(EventLogic.CollectReward, OnCollectReward);
            App.UI.ShowReward();
        }

        private void OnCollectReward(object sender, EventArgsGeneric<object[]> e)
        {
            Debug.LogError("-----------------REWARD DONE---------------");
            App.EventsManager.UnSubscribe(EventLogic.CollectReward, OnCollectReward);
            Debug.LogFormat("<b>ShowRewardCommand OnCollectReward: Applying Reward!</b>");
            // ApplyReward runs only after EventLogic.CollectReward, just before the command
            // finishes.
            App.Match.ApplyReward(false);
            OnDoneCommand();
        }
    }
}
