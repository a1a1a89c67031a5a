/*
 * Display side of a cannonball, separate from its motion. Init shows the model and turns the trail
 * on one frame later. DeinitDelayed moves the view under App.Temp, hides the model and stops the
 * trail particles. After one second it clears the trail renderers and returns the object to the
 * pool. It returns null so callers can drop their reference in the same assignment.
 */
using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// Этот класс отвечает за отображение снаряда.
    /// Позиция, скорость, кривизна полёта и т.д. обрабатываем в Ball.cs
    /// </summary>
	public class BallView : BaseBehaviour
    {
        [SerializeField]
        private GameObject bullet;
        [SerializeField]
        private GameObject trail;

        [SerializeField]
        private TrailRenderer[] _trailRenderers;

        public BallView Init()
        {
            // Включим модель снаряда
            bullet.SetActive(true);

            Boot.WaitFrames(1, ActivateTrail);

            return this;
        }
        void ActivateTrail()
        {
            if (trail)
            {
                trail.SetActive(true);
            }
        }

        public BallView DeinitDelayed()
        {
            // Under App.Temp the view no longer follows its previous parent while the one-second
            // fade runs.
            this.transform.SetParent(App.Temp);
            // 1) выключаем модель снаряда
            bullet.SetActive(false);

            if (trail)
            {
                trail.GetComponent<ParticleSystem>()?.Stop();
            }
            Boot.WaitTime(1f, Deinit);

            return null;
        }

        private void Deinit()
        {
            // Trail renderers are cleared before the object goes back to the pool, so a reused
            // view does not draw the old path.
            _trailRenderers?.ForEach(a => a.Clear());
            if (trail)
            {
                trail.GetComponent<ParticleSystem>()?.Stop();
            }

            bullet.SetActive(false);
            if (trail)
            {
                trail.SetActive(false);
            }


            Boot.Despawn(this.gameObject);
        }
    }
}
