/*
 * Adds no behavior of its own, so it relies entirely on what TutorialStep provides.
 */
using UnityEngine;

namespace DrataVia
{
    public class TutorialStep16 : TutorialStep
    {
    }
}
