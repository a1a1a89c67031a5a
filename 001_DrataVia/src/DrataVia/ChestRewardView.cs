/*
 * Adapts a chest reward model to IRewardView: description and kind return Kind, and the full type
 * joins Type and Kind with a slash.
 */
using System;
using UnityEngine;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class ChestRewardView : ChestReward, IRewardView
    {
        public string GetDescription()
        {
            return this.Kind;
        }

        public string GetFullType()
        {
            return this.Type + "/" + this.Kind;
        }

        /// <summary>
        /// No icon is looked up for chests, while the ammo, consumable and money views fetch one by
        /// their kind.
        /// </summary>
        public Sprite GetIcon()
        {
            return null;
        }

        public string GetKind()
        {
            return this.Kind;
        }

        public bool GetMultiContains()
        {
            return false;
        }

        public int GetValue()
        {
            return this.Value;
        }

        string IRewardView.GetType()
        {
            return this.Type;
        }
    }
}
