/*
 * Shows one starter kit entry: an icon with either a count, shown as "+50" for 50, or a ship name
 * as given.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StarterKitUnit : MonoBehaviour
{
    public Image Icon;
    public Text Value;

    public void Init(Sprite iconForKit, int valueForKit)
    {
        Icon.sprite = iconForKit;
        Value.text = "+" + valueForKit;
    }

    public void Init(Sprite iconForKit, string nameOfShip)
    {
        Icon.sprite = iconForKit;
        Value.text = nameOfShip;
    }
}
