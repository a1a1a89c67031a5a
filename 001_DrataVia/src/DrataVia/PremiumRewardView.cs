/*
 * Adapts a premium reward model to IRewardView, where Value is read as a duration in seconds and
 * Type alone serves as kind, full type and icon key.
 */
using System;
using UnityEngine;
using Warship.Models.Rewards;


namespace DrataVia
{
    public class PremiumRewardView : PremiumReward, IRewardView
    {        
        /// <summary>
        /// The duration is shown in its largest whole unit with a localized abbreviation: 7200
        /// gives 2 and the hour abbreviation, and 90000 gives 1 and the day abbreviation.
        /// </summary>
        public string GetDescription()
        {
            return UIAssistent.ConvertSecondsToTimeReduction(this.Value);
        }

        string IRewardView.GetType()
        {
            return this.Type;
        }

        public string GetKind()
        {
            return this.Type;
        }

        public string GetFullType()
        {
            return this.Type;
        }

        public Sprite GetIcon()
        {
            return App.ViewData.GetNamedIcon(this.Type);
        }

        public bool GetMultiContains()
        {
            return false;
        }

        public int GetValue()
        {
            return this.Value;
        }
    }
}
