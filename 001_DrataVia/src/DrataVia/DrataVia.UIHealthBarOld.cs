/*
 * Three-layer health bar. _health eases toward a target fill every frame. _damage marks the fill
 * from before a hit and fades out, while _repair marks the healed fill and fades in. OnDamage and
 * OnRestore clamp current health to 0..max, set the target fill, and move the relevant overlay to
 * first sibling so it draws behind the others.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIHealthBarOld : MonoBehaviour
    {
        [SerializeField] private Image _health, _damage, _repair;

        private float _damageColorFullAlpha;
        private float _desiredHealthFill;
        private float _fillSDSpeed;

        private int _maxHealth;
        private float _currentHealth;
        private float _repairColorFullAlpha;

        public void Init(int maxHealth, int currentHealth = -1)
        {
            _maxHealth = maxHealth;
            // -1 means start at full health. Dividing a float by an int gives a fractional fill,
            // e.g. 75 of 100 gives 0.75.
            _currentHealth = (currentHealth == -1) ? maxHealth : currentHealth;

            _health.fillAmount = _currentHealth / _maxHealth;
            _damage.fillAmount = _health.fillAmount;
            _repair.fillAmount = 0f;
            // The inspector alphas are kept so later hits and heals can reset the fades to full
            // strength.
            _damageColorFullAlpha = _damage.color.a;
            _repairColorFullAlpha = _repair.color.a;

            _desiredHealthFill = _health.fillAmount;
        }

		
		private void Update()
		{
            // The smoothing time is divided by deltaTime. At 60 fps this is about 0.21 s when the
            // bar rises and 0.12 s when it falls.
            _health.fillAmount = Mathf.SmoothDamp(_health.fillAmount, _desiredHealthFill, ref _fillSDSpeed, ((_health.fillAmount < _desiredHealthFill) ? 0.0035f : 0.002f) / Time.deltaTime);
            _damage.color = new Color(_damage.color.r, _damage.color.g, _damage.color.b, Mathf.Lerp(_damage.color.a, 0f, 1.0f * Time.deltaTime));
            _repair.color = new Color(_repair.color.r, _repair.color.g, _repair.color.b, Mathf.Lerp(_repair.color.a, _repairColorFullAlpha, 5.0f * Time.deltaTime));
        }

        public void OnDamage(int amount)
        {
            // The damage layer starts at the old target fill, so the gap to the shrinking health
            // bar shows the amount lost while its alpha decays in Update.
            _damage.fillAmount = _desiredHealthFill;
            _damage.color = new Color(_damage.color.r, _damage.color.g, _damage.color.b, _damageColorFullAlpha);
            // Health cannot drop below zero, e.g. 30 health hit for 50 gives 0 and a target fill
            // of 0.
            _currentHealth = Mathf.Max(_currentHealth - amount, 0);
            _desiredHealthFill = _currentHealth / _maxHealth;
            _repair.fillAmount = 0f;
            _repair.rectTransform.SetAsFirstSibling();
        }

        public void OnRestore(int amount)
        {
            _currentHealth = Mathf.Min(_currentHealth + amount, _maxHealth);
            _desiredHealthFill = _currentHealth / _maxHealth;
            // The repair layer jumps to the new target at alpha 0 and fades in while _health
            // catches up beneath it.
            _repair.fillAmount = _desiredHealthFill;
            _repair.color = new Color(_repair.color.r, _repair.color.g, _repair.color.b, 0f);
            _damage.rectTransform.SetAsFirstSibling();
        }
    }
}
