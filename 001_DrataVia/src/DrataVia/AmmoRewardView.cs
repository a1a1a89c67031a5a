/*
 * Adapts an ammo reward model to IRewardView so reward lists can show it, using Kind as
 * description and icon key and reporting true for GetMultiContains.
 */
using Common.Models.Reward;
using System;
using UnityEngine;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class AmmoRewardView : AmmoReward, IRewardView
    {
        public string GetDescription()
        {
            return Kind;
        }

        string IRewardView.GetType()
        {
            return this.Type;
        }

        public string GetKind()
        {
            return this.Kind;
        }

        /// <summary>
        /// Type and Kind are joined with a slash, so type "t" with kind "k" gives "t/k".
        /// </summary>
        public string GetFullType()
        {
            return this.Type + "/" + this.Kind;
        }

        public Sprite GetIcon()
        {
            return App.ViewData.GetNamedIcon(this.Kind);
        }

        public bool GetMultiContains()
        {
            return true;
        }

        public int GetValue()
        {
            return this.Value;
        }
    }
}
