/*
 * Lets code holding an ICoroutine run coroutines on this MonoBehaviour; each explicit member
 * forwards to the MonoBehaviour method of the same name.
 */
using System.Collections;
using System.Collections.Generic;
using DrataVia;
using UnityEngine;

public class TestResourcesManager : MonoBehaviour, ICoroutine
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    Coroutine ICoroutine.StartCoroutine(IEnumerator routine)
    {
        // Resolves to MonoBehaviour.StartCoroutine, not back to this explicit member, which is
        // reachable only through ICoroutine.
        return StartCoroutine(routine);
    }

    Coroutine ICoroutine.StartCoroutine(string name)
    {
        return StartCoroutine(name);
    }

    void ICoroutine.StopCoroutine(string name)
    {
        StopCoroutine(name);
    }

    void ICoroutine.StopCoroutine(IEnumerator routine)
    {
        StopCoroutine(routine);
    }

    void ICoroutine.StopCoroutine(Coroutine routine)
    {
        StopCoroutine(routine);
    }
}
