using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window that tells the shipyard has reached a new level.
/// </summary>
public class NewShipyardLvlUp : MonoBehaviour
{
    [SerializeField] private Text levelText;
    [SerializeField] private Button close;

    public void Init(NewUIShipYard yard, int level)
    {
        levelText.text = level.ToString();
        gameObject.SetActive(true);
        close.onClick.RemoveAllListeners();
        close.onClick.AddListener(() => gameObject.SetActive(false));
    }
}
