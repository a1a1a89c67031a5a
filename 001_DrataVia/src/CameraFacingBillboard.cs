/*
 * After each frame's updates, turns this object to share the assigned camera's forward and up
 * axes, or the main camera's if none is assigned.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
	public Camera m_Camera;

	void Awake()
	{
		if (!m_Camera)
		{
			m_Camera = Camera.main;
		}
	}

	void LateUpdate()
	{
		transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
				m_Camera.transform.rotation * Vector3.up);
	}

}
