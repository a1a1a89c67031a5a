/*
 * Adapts a money reward model to IRewardView, taking description, kind and icon key from Kind and
 * joining Type and Kind with a slash for the full type.
 */
using Common.Models.Reward;
using System;
using UnityEngine;

namespace DrataVia
{
    public class MoneyRewardView : MoneyReward, IRewardView
    {
        public string GetDescription()
        {
            return this.Kind;
        }

        public Sprite GetIcon()
        {
            return App.ViewData.GetNamedIcon(this.Kind);
        }

        public int GetValue()
        {
            return this.Value;
        }

        string IRewardView.GetType()
        {
            return this.Type;
        }

        public string GetKind()
        {
            return this.Kind;
        }

        public string GetFullType()
        {
            return this.Type + "/" + this.Kind;
        }

        /// <summary>
        /// Only the kind "point" reports true; any other kind, including null, gives false.
        /// </summary>
        public bool GetMultiContains()
        {
            if (this.Kind == "point")
                return true;

            return false;
        }
    }
}
