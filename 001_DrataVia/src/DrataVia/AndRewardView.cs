/*
 * Presents a composite reward through IRewardView with fixed results only: "and" for type, kind
 * and full type, an empty description, no icon, false for multi-contains and a value of 0.
 */
using Common.Models.Reward;
using UnityEngine;

namespace DrataVia
{
    public class AndRewardView : AndReward, IRewardView
    {
        public string GetDescription()
        {
            return "";
        }

        public string GetKind()
        {
            return "and";
        }

        /// <summary>
        /// This is the same "and" tag that TopAwardMessageView checks before it unpacks the child
        /// rewards.
        /// </summary>
        string IRewardView.GetType()
        {
            return "and";
        }

        public string GetFullType()
        {
            return "and";
        }

        public Sprite GetIcon()
        {
            return null;
        }

        public bool GetMultiContains()
        {
            return false;
        }

        public int GetValue()
        {
            return 0;
        }
    }
}
