/*
 * Flashes the given images red and fades them to transparent over 0.2 seconds, starting from the
 * normalized power as alpha. Reset sets them all to fully transparent black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDamage : MonoBehaviour
{
    [SerializeField]
    private Image[] _images;

    public void ShowDamage(float normilizedPower = 0.5f)
    {
        StartCoroutine(DamageCoroutine(normilizedPower));
    }

    IEnumerator DamageCoroutine(float normilizedPower)
    {
        float dt = 0;
        float tm = Time.time;
        Color clFrom = Color.red;
        clFrom.a = normilizedPower;
        Color clTo = Color.red;
        clTo.a = 0f;

        while (dt < 1.0f)
        {
            // dt is the elapsed time over 0.2 s; Color.Lerp clamps its factor, so the last pass,
            // when dt reaches 1 or more, writes an alpha of exactly 0 and the loop ends.
            dt = (Time.time - tm) / 0.2f;
            Color col = Color.Lerp(clFrom, clTo, dt);
            foreach (Image image in _images)
            {
                image.color = col;
            }

            yield return null;
        }
    }

    public void Reset()
    {
        foreach (Image image in _images)
        {
            image.color = new Color(0, 0, 0, 0);
        }
    }
}
