/*
 * Sets an arrow image's tint from a numeric state using three colors set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class arrowScript : MonoBehaviour
    {

        [SerializeField] private Color _normal;
        [SerializeField] private Color _halfActive;
        [SerializeField] private Color _active;
        [SerializeField] private Image _arrowImage;

        public void ChangeArrowState(int state)
        {
            // State 1 is normal, 2 is half active and 3 is active. Any other value leaves the
            // current color unchanged.
            switch (state)
            {
                case 1:
                    {
                        _arrowImage.color = _normal;
                        break;
                    }

                case 2:
                    {
                        _arrowImage.color = _halfActive;
                        break;
                    }

                case 3:
                    {
                        _arrowImage.color = _active;
                        break;
                    }
            }
        }
    }
}
