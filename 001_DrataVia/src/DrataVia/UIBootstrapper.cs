/*
 * MonoBehaviour whose only Unity callback, Awake, has an empty body.
 */
using UnityEngine;

namespace DrataVia
{
public class UIBootstrapper : MonoBehaviour
{
    #region Unity

    void Awake()
    {
    }
    #endregion
}
}
