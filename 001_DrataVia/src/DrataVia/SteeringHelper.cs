/*
 * Spins a wheel visual by each turn's raw horizontal delta and switches between the active and
 * non-active visuals.
 */
using UnityEngine;

namespace DrataVia
{
    public class SteeringHelper : MonoBehaviour
    {
        [SerializeField] private Transform _active;
        [SerializeField] private Transform _nonActive;
        [SerializeField] private Transform _rotate;

        private void OnEnable()
        {
            App.BattleInput.Turn += OnTurn;
        }

        private void OnDisable()
        {
            App.BattleInput.Turn -= OnTurn;
        }

        private void OnTurn(object sender, EventArgsGeneric<float,float> e)
        {
            // The wheel turns half a degree per unit of delta, negated; modes that send 0 as the
            // second value leave it still.
            _rotate.Rotate(0,0, -e.Object2 * 0.5f);
        }

        public void SelectActive()
        {
            _active.gameObject.SetActive(true);
            _nonActive.gameObject.SetActive(false);
        }

        public void SelectNonActive()
        {
            _active.gameObject.SetActive(false);
            _nonActive.gameObject.SetActive(true);
        }
    }
}
