using UnityEngine;


namespace DrataVia{
public class gotoscale : MonoBehaviour {


    public GameObject[] clearList;

    public void GoToScaleUp(){
        ClearObj();
    }

    void ClearObj(){
        if (clearList != null) {
            foreach (GameObject clearThis in clearList) {
                Destroy(clearThis);
            }
        }
    }
}
}
