/*
 * Whenever the editor validates this component while its GameObject is inactive, it re-enables the
 * GameObject.
 */
using UnityEngine;

public class ActivateScript : MonoBehaviour
{
    private void OnValidate()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
    }
}
