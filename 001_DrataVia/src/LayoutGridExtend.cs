/*
 * Grid layout group whose empty OnEnable skips the base enable behaviour.
 */
using UnityEngine.UI;

public class LayoutGridExtend : GridLayoutGroup
{
    protected override void OnEnable()
    {
    }
}
