/*
 * Ends the whole tutorial at once if the player already has ship 24; otherwise the step starts
 * normally.
 */
using UnityEngine;
using DrataVia;
using Warship;

public class TutorialStep29 : TutorialStep, ITutorialStep
{
    public override void Initialize(TutorialStepData data)
    {
        if (App.Backend.HasShip(24))
        {
            App.TutorialHandler.CloseAllTutorial();
            return;
        }
        base.Initialize(data);
    }
}
