/*
 * In debug builds only, each Escape press disables the next part of this object that is still
 * active: first its mesh collider, then its mesh renderer, then the whole game object.
 */
using UnityEngine;

public class DebugScript : MonoBehaviour
{
    private MeshCollider mk;
    private MeshRenderer mr;

    private void Start()
    {
        mk = GetComponent<MeshCollider>();
        mr = GetComponent<MeshRenderer>();
    }

    private void Update()
    {
        if (!Debug.isDebugBuild) return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A stage that is already disabled is skipped, so the next press moves on to the
            // following stage.
            if (mk.enabled)
            {
                mk.enabled = false;
                Debug.LogError("KILL COLLIDER");
            }
            else if (mr.enabled)
            {
                mr.enabled = false;
                Debug.LogError("KILL Renderer");
            }
            else
            {
                gameObject.SetActive(false);
                Debug.LogError("KILLL GAME OBJECT");

            }
        }
    }
}
