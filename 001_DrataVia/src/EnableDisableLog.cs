/*
 * Logs this object's name as an error each time it is enabled or disabled.
 */
using UnityEngine;

public class EnableDisableLog : MonoBehaviour
{
	private void OnEnable()
	{
		Debug.LogError("Enabled " + transform.name);
	}
	
	private void OnDisable()
	{
		Debug.LogError("Disabled " + transform.name);
	}
}
