/*
 * Turns the water on at Awake, then turns on the static scene object and FX 0.1 seconds later
 * through Boot.WaitTime; this is skipped if staticGo is missing or already active.
 */
using DrataVia;
using UnityEngine;

public class StepByStepLoadMap : MonoBehaviour
{
   [SerializeField] private GameObject staticGo;
    [SerializeField] private GameObject water;
    [SerializeField] private GameObject FX;
    private void Awake()
    {
        water.SetActive(true);
        Boot.WaitTime(0.1f, EnableStatic);
    }

    private void EnableStatic()
    {
        if (staticGo && !staticGo.activeInHierarchy)
        {
            staticGo.SetActive(true);
            FX.SetActive(true);

        }
    }
}
