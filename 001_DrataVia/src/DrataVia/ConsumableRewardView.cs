/*
 * Adapts a consumable reward model to IRewardView, using Kind as description, kind and icon key.
 */
using UnityEngine;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class ConsumableRewardView : ConsumableReward, IRewardView
    {
        public string GetDescription()
        {
            return this.Kind;
        }

        /// <summary>
        /// The type is the literal "consumables", not the model's Type field, and GetFullType
        /// prefixes the same literal, so a kind "k" gives "consumables/k".
        /// </summary>
        string IRewardView.GetType()
        {
            return "consumables";
        }

        public string GetKind()
        {
            return this.Kind;
        }

        public string GetFullType()
        {
            return "consumables/" + this.Kind;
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
