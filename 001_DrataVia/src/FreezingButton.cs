/*
 * Locks a set of buttons for a short time after this object's Tapper is clicked, dimming them
 * during the lock and setting a fixed alpha afterwards.
 */
using DrataVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreezingButton : MonoBehaviour
{
    [SerializeField] private float _freezeTime = 0.5f;//duratin of freeze

    [SerializeField] private float _dimmedAlphaValue = 0.4f; //alpha value during freeze period

    [SerializeField] private float _normalAlphaValue = 0.86f; //normal alpha value

    [SerializeField] private List<Tapper> _buttonsToFreeze; //list of buttons for ferezing

    /// <summary>
    /// Raised in Start and lowered in OnDestroy, shared by every instance; its value when Start
    /// runs is passed to Bind.
    /// </summary>
    private static int _count;

    private Tapper _button; //button that initiate events

    private void OnDestroy()
    {
        _count--;
    }

    void Start()
    {
        _count++;
        _button = GetComponent<Tapper>();
        App.UIManager.Bind(_button, UIEnums.FreezingButton_OnButtonClick, OnButtonClick, _count);
    }

    void OnButtonClick()
    {
        // Stopping the running wait before restarting means another click during the freeze starts
        // the full interval again.
        StopCoroutine("WaitForFreezeTime");
        StartCoroutine("WaitForFreezeTime");
    }

    IEnumerator WaitForFreezeTime()
    {

        _buttonsToFreeze.ForEach(b =>
        {
            b.interactable = false;
            var colorSettings = b.targetGraphic.color;
            b.targetGraphic.color = new Color(colorSettings.r, colorSettings.g, colorSettings.b, _dimmedAlphaValue);
        });

        yield return new WaitForSeconds(_freezeTime);

        _buttonsToFreeze.ForEach(b =>
        {
            b.interactable = true;
            var colorSettings = b.targetGraphic.color;
            // Only alpha is changed back, and to _normalAlphaValue rather than to whatever alpha
            // the graphic had before.
            b.targetGraphic.color = new Color(colorSettings.r, colorSettings.g, colorSettings.b, _normalAlphaValue);
        });
    }
    
}
