using UnityEngine;

public class DestroyPopup : MonoBehaviour
{
    public GameObject thisObjDestroy;

    /// <summary>
    /// Destroys the object assigned in the inspector, which need not be this component's own
    /// object.
    /// </summary>
    public void DestroyPopAndUp()
    {
        Destroy(thisObjDestroy);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
