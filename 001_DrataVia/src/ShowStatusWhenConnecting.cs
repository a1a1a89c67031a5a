using UnityEngine;

public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;  // set this in the inspector

    // this is a simple IMGUI box that simply shows the state we are currently in: connecting.
    // if connecting takes long, users are likely to try again. this box might reveal that the
    // network connection has issues.
    void OnGUI()
    {
        if (this.Skin != null)
        {
            GUI.skin = this.Skin;
        }
        
        float width = 400;
        float height = 100;
        
        GUILayout.BeginArea(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), GUI.skin.box);
        // The skin in use needs at least one custom style, or indexing customStyles[0] throws.
        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);
        GUILayout.EndArea();
        
        // Disabling the component stops further OnGUI calls, so the box vanishes once a room is
        // joined.
        if (PhotonNetwork.inRoom) {
            this.enabled = false;
        }
    }
    
    string GetConnectingDots() {
        string str = "";
        // Cycles 0 to 3 dots, three steps a second: 1.5 s gives floor(4.5 % 4) = 0, 2.0 s gives 2.
        int num = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3f % 4);
        for (int i = 0; i < num; i++) {
            str += " .";
        }
        return str;
    }
}
