/*
 * Only base initialization runs; Release is overridden to do nothing.
 */
using UnityEngine;
using DrataVia;

public class TutorialStep34 : TutorialStep
{
    public override void Initialize(TutorialStepData data)
    {
        base.Initialize(data);
    }

    public override void Release()
    {
    }
}
