/*
 * Base for buy buttons: Init binds _buyBtn through App.UIManager to the subclass's Buy, passing no
 * completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public abstract class UIBuyObject : MonoBehaviour
    {
        [SerializeField] protected Button _buyBtn;
        [SerializeField] protected string _codeName;
        [SerializeField] protected bool _waitHandle = true;
        protected abstract void Buy(Action buyCompleteAction);
        /// <summary>
        /// Static, so every subclass instance shares it; each Init takes the next id, 1, 2, 3 and
        /// so on.
        /// </summary>
        private static int _count;

        protected virtual void Init()
        {
            App.UIManager.Bind(_buyBtn, UIEnums.UIBuyObject_Buy, () => Buy(null), ++_count, waitHandle:_waitHandle);
        }
        
    }
}
