using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no members; it adds nothing beyond BaseUIBehaviour.
/// </summary>
public class UIRotate : BaseUIBehaviour
{
    
}
