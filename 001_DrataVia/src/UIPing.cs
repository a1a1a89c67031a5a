/*
 * UI element holding a ping text field; Init switches it on through the base class's Enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPing : BaseUIBehaviour
{
    #region Serialized fields
    [SerializeField] private Text textPing;
    #endregion

    #region Public methods
    public void Init()
    {
        Enable();
    }
    #endregion
    
    #region Private methods
    private void OnTick(object sender, EventArgs e)
    {

    }
    #endregion
}
