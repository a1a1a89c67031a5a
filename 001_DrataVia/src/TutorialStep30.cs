/*
 * Tutorial step that adds nothing to the base TutorialStep behaviour.
 */
using UnityEngine;
using Warship;
using DrataVia;

public class TutorialStep30 : TutorialStep, ITutorialStep {
}
