using UnityEngine;

/// <summary>
/// Component with no behaviour. It may serve to mark or find an object.
/// </summary>
public class FlagArea : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
