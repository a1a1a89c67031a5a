/*
 * One star in a rating row; Set switches between its on and off objects, and Init binds its button
 * to raise Clicked with the star's index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIRateStarItem : BaseUIBehaviour
    {
        [SerializeField]
        private GameObject off;

        [SerializeField]
        private GameObject on;

        [SerializeField]
        private Button button;

        /// <summary>
        /// Stays -1 until Init; the click handler reads the current value at the time of the click.
        /// </summary>
        private int index = -1;

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does not throw.
        /// </summary>
        public event Action<int> Clicked = a => { };

        public UIRateStarItem Init(int _index)
        {
            index = _index;

            App.UIManager.Bind(button, UIEnums.UIRateStarItem_clicked, () =>
            {
                Clicked(index);
            }, _index);

            // Returns itself so a call can be chained onto Init.
            return this;
        }

        public void Set(bool val)
        {
            off.SetActive(!val);
            on.SetActive(val);
        }
    }
}
