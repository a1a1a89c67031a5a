/*
 * Mirrors the StartCoroutine and StopCoroutine overloads of Unity's MonoBehaviour, so code holding
 * this interface can run coroutines through an implementer.
 */
using System.Collections;
using UnityEngine;

namespace DrataVia {
    public interface ICoroutine {
        Coroutine StartCoroutine(IEnumerator routine);
        Coroutine StartCoroutine(string name);
        void StopCoroutine(string name);
        void StopCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
    }
}
