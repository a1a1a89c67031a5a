/*
 * Holds the Image a chest reward sprite is shown in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRewardFromChest : MonoBehaviour
{
    public Image itemFromChestRewardSprite;
}
