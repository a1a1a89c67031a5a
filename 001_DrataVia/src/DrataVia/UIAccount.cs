/*
 * Wires the add-account button to raise the UpdateAcc event, and on spawn listens for that same
 * event; the listener only writes a debug log.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIAccount : BaseUI
    {
        [SerializeField] private Button _buttonAddAcc;

        [SerializeField] private Text _text;
        
        protected override void OnSpawn()
        {
            App.EventsManager.Subscribe(EventLogic.UpdateAcc, OnUpdateAcc);
        }

        private void OnUpdateAcc(object sender, EventArgs e)
        {
            Debug.Log("TEST");
        }


        void Start()
        {
            _buttonAddAcc.onClick.AddListener(() =>
            {
                App.EventsManager.Raise(EventLogic.UpdateAcc, EventsManager.Empty);
            });
        }
    }
}
