/*
 * Draws a bar from three fill images: current health, a repair fill up to the amount that can be
 * restored, and a damage marker that keeps the health level from before a hit for two seconds.
 * SetMax has to be called before Set, because every fill is divided by max.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIPlayerHealth : BaseUIBehaviour
    {
        [SerializeField]
        private Image repair;

        [SerializeField]
        private Image damage;

        [SerializeField]
        private Image health;

        private int max;

        private Coroutine hideDamageCoroutine;

        private const float DamageHideDelay = 2f;

        private float restoreSpeed;
        private int restoreStart;
        private int restoreEnd;
        private int restoreLast;

        public void SetMax(int _max)
        {
            max = _max;
            Set(max, 0);
        }

        public void Set(int val, int restore)
        {
            // The marker only runs when the value is below max and the object is active, as a
            // coroutine cannot start otherwise. Its fill is captured only on the first hit of a
            // burst and each later hit restarts the timer, so for 100→80→60 within two seconds it
            // stays at 100 until two seconds after the last hit.
            if (val < max && gameObject.activeInHierarchy)
            {
                if (hideDamageCoroutine == null)
                {
                    damage.fillAmount = health.fillAmount;
                    hideDamageCoroutine = StartCoroutine(HideDamageDelayed(DamageHideDelay));
                }
                else
                {
                    StopCoroutine(hideDamageCoroutine);
                    hideDamageCoroutine = StartCoroutine(HideDamageDelayed(DamageHideDelay));
                }
            }

            // Both values are clamped to 0..max, so fills stay in 0..1.
            val = Mathf.Clamp(val, 0, max);
            restore = Mathf.Clamp(restore, 0, max);

            health.fillAmount = val / (float)max;
            // The repair fill shows only when restore is at least the current value, e.g. max 200,
            // val 100, restore 150 gives health 0.5 and repair 0.75.
            if (restore >= val)
            {
                repair.fillAmount = restore / (float)max;
            }
            else
            {
                repair.fillAmount = 0f;
            }
        }

        private IEnumerator HideDamageDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            damage.fillAmount = 0;
            hideDamageCoroutine = null;
            yield return null;
        }
    }
}
