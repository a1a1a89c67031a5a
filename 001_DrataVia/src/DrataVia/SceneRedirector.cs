/*
 * On Start, loads the scene named in the inspector, unless that name is empty.
 */
using UnityEngine;

namespace DrataVia
{
	public class SceneRedirector : MonoBehaviour
	{

		[SerializeField] string scene = string.Empty;

		void Start()
		{
			if (string.IsNullOrEmpty(scene)) return;
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		}

	}
}
