/*
 * Scrolls the wait bar's texture sideways each frame by _moveSpeed UV units per second to animate
 * the loading bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UILoadProgress : MonoBehaviour
    {
        [SerializeField]
        private RawImage _waitBar = null;

        [SerializeField]
        private float _moveSpeed;

        void Update()
        {
            _waitBar.uvRect = new Rect(_waitBar.uvRect.x + _moveSpeed * Time.deltaTime, _waitBar.uvRect.y, _waitBar.uvRect.width, _waitBar.uvRect.height);
        }

    }
}
