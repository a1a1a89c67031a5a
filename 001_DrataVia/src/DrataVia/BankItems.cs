/*
 * UI component with a public costOfRepairComplect field; its Start and SetItemsPanelsInfo methods
 * are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Warship.Models.Data;
using Warship.Models.State;
using UniRx;

namespace DrataVia
{
    public class BankItems : BaseUI
    {
        public int costOfRepairComplect;
        public void SetItemsPanelsInfo()
        {
        }

        private void Start()
        {
        }
    }
}
