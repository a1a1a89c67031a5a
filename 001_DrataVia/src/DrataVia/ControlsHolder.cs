/*
 * Hands out the rotate and move control interfaces, each fetched with GetComponent from its own
 * Transform set in the Inspector.
 */
using UnityEngine;

namespace DrataVia {
    public class ControlsHolder : MonoBehaviour {
        [SerializeField]
        private Transform rotateControl;
        [SerializeField]
        private Transform moveControl;

        public IControlRotate GetRotateControl() {
            return rotateControl.GetComponent<IControlRotate>();
        }

        public IControlMove GetMoveControl() {
            return moveControl.GetComponent<IControlMove>();
        }
    }
}
