/*
 * Opens a new copy of the settings prefab under the nearest Canvas above this button, placed last
 * so it draws on top.
 */
using UnityEngine;

public class SettingButton : MonoBehaviour {

    public GameObject settings;

    public void EnableSettings()
    {
        GameObject canvas = transform.GetComponentInParent<Canvas>().gameObject;
        GameObject settingsObj = Instantiate(settings, canvas.transform);
        settingsObj.SetActive(true);
        settingsObj.transform.SetAsLastSibling();
    }
}
