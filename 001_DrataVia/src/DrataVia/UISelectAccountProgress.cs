/*
 * Screen component holding two serialized buttons; its spawn and start hooks do nothing, and
 * OnUpdateAcc writes a log line when invoked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

namespace DrataVia
{
    public class UISelectAccountProgress : BaseUI
    {
        [SerializeField]
        private Button _button1GP = null;
        [SerializeField]
        private Button _button2Guest = null;

        protected override void OnSpawn()
        {
        }

        private void OnUpdateAcc(object sender, EventArgs e)
        {
            Debug.Log("TEST");
        }

        void Start()
        {
        }
    }
}
