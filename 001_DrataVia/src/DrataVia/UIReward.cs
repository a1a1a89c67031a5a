/*
 * Shows the post-battle reward screen and turns its buttons into reward collection. When shown, it
 * records the battle result in session data, switches the victory or defeat title and the normal
 * or premium button group, and fills reward slots from rewards computed from the match's damage
 * and kills. The collect buttons bound in OnSpawn raise CollectReward and report each nonzero
 * currency to analytics. The get-premium button does the same only from the purchase success
 * callback. Reward slot components are gathered once in OnSpawn, so OnShow relies on OnSpawn
 * having run first.
 */
namespace DrataVia
{
    using System.Collections.Generic;
    using Common.Models.Price;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIReward : BaseUICloseable
    {
        [SerializeField]
        private GameObject NormalButtons;

        [SerializeField]
        private GameObject PremiumButtons;

        [SerializeField]
        private Button collectNormal;

        [SerializeField]
        private Button collectGetPrem;

        [SerializeField]
        private Button collectPremium;

        [SerializeField]
        private Button toStats;

        [SerializeField]
        private Button toStats2;

        [SerializeField]
        private GameObject titleDefeat;

        [SerializeField]
        private GameObject titleVictory;

        [SerializeField]
        private Text damage;

        [SerializeField]
        private Text kills;

        [SerializeField]
        private Text morale;

        [SerializeField]
        private Transform itemsBox;

        /// <summary>
        /// Filled once from itemsBox children in OnSpawn; OnShow indexes it by fixed slot
        /// positions.
        /// </summary>
        private List<UIRewardItem> items = new List<UIRewardItem>();

        protected override void OnSpawn()
        {
            // All three collect paths end in the same pair of calls: raise CollectReward, then
            // report currency changes.
            App.UIManager.Bind(this.collectNormal, UIEnums.UIReward_collectNormal,
                () =>
                {
                    App.EventsManager.Raise(EventLogic.CollectReward);
                    this.HandleCollectReward();
                });

            App.UIManager.Bind(this.collectGetPrem, UIEnums.UIReward_collectGetPrem, this.ClickCollectGetPremium);
            App.UIManager.Bind(
                this.collectPremium,
                UIEnums.UIReward_collectPremium,
                () =>
                {
                    // The premium collect path resets UI state before raising the event; the
                    // normal path does not.
                    App.UI.ResetState();
                    App.EventsManager.Raise(EventLogic.CollectReward);
                    this.HandleCollectReward();
                });
            App.UIManager.Bind(this.toStats, UIEnums.UIReward_toStats, this.ShowStatistics);
            App.UIManager.Bind(this.toStats2, UIEnums.UIReward_toStats, this.ShowStatistics, 1);

            // Fills the existing list in place with every UIRewardItem under itemsBox, in
            // hierarchy order.
            this.itemsBox.GetComponentsInChildren(this.items);
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            // Setting the flag marks the back press as handled by this screen, so an already
            // handled press is left alone.
            if (!e.flag)
            {
                e.flag = true;
            }
        }

        private void HandleCollectReward()
        {
            // Recomputes rewards from the same match damage and kills that OnShow used, so the
            // reported amounts match the displayed ones.
            var rewards = BackendEx.CalcRewards(App.Match.Damage, App.Match.Kills);
            var currencyOperation = "battle_reward";
            var currencyOperationType = "battle_reward";
            // Each currency is reported only when positive, so zero amounts produce no analytics
            // call; the amount is passed negated, for example 50 gold becomes Value -50.
            if (rewards.money.Point > 0)
            {
                var money = new MoneyPrice()
                {
                    Kind = "point",
                    Value = -rewards.money.Point,
                    Type = "money"
                };
                AnalyticsData.ChangeMoney(currencyOperation, currencyOperationType, money, this.name);
            }
            if (rewards.money.Gold > 0)
            {
                var money = new MoneyPrice()
                {
                    Kind = "gold",
                    Value = -rewards.money.Gold,
                    Type = "money"
                };
                AnalyticsData.ChangeMoney(currencyOperation, currencyOperationType, money, this.name);
            }
            if (rewards.money.Silver > 0)
            {
                var money = new MoneyPrice()
                {
                    Kind = "silver",
                    Value = -rewards.money.Silver,
                    Type = "money"
                };
                AnalyticsData.ChangeMoney(currencyOperation, currencyOperationType, money, this.name);
            }
        }

        private void ShowStatistics()
        {
            // Statistics cannot be opened while a tutorial is active; the click is ignored.
            if (App.TutorialHandler.IsActive)
            {
                return;
            }

            App.UI.ShowTableReward(false);
        }

        private void ClickCollectGetPremium()
        {
            if (App.TutorialHandler.IsActive)
            {
                return;
            }

            // Buys the first premium entry; rewards are collected only inside the success
            // callback, and no failure callback is given.
            App.Purchaser.Buy(
                App.Purchaser.Premiums[0],
                () =>
                {
                    App.EventsManager.Raise(EventLogic.CollectReward);
                    this.HandleCollectReward();
                },
                null);
        }

        protected override void OnShow()
        {
            Debug.Log(" SHOW REWARD");
            // Counts the battle and stores the finishing place each time the screen is shown.
            App.Backend.SessionData.Battle.IncrementBattle(App.Match.Result == BattleResult.Victory);
            App.Backend.SessionData.Battle.SetLastBattlePlace(App.Match.PlayerPlaceOnFinish);

            this.titleDefeat.gameObject.SetActive(App.Match.Result != BattleResult.Victory);
            this.titleVictory.gameObject.SetActive(App.Match.Result == BattleResult.Victory);

            this.damage.text = App.Match.Damage.ToString();
            this.kills.text = App.Match.Kills.ToString();

            // Morale is 100 for premium players and 0 otherwise, displayed as "+100%" or "0".
            var moralePercent = Mathf.RoundToInt(App.Backend.IsPremium ? 100 : 0);
            this.morale.text = moralePercent == 0 ? "0" : string.Format("+{0}%", moralePercent);

            this.NormalButtons.SetActive(!App.Backend.IsPremium);
            this.PremiumButtons.SetActive(App.Backend.IsPremium);
            // The get-premium button appears only for non-premium players outside tutorial
            // step_22; the stats buttons are hidden at that step as well.
            this.collectGetPrem.gameObject.SetActive(
                !App.Backend.IsPremium && !(App.TutorialProgress.CurrentStep == TutorialEnums.step_22));
            this.toStats.gameObject.SetActive(!(App.TutorialProgress.CurrentStep == TutorialEnums.step_22));
            this.toStats2.gameObject.SetActive(!(App.TutorialProgress.CurrentStep == TutorialEnums.step_22));

            // Clears every slot first, so slots whose reward is zero stay disabled.
            for (var i = 0; i < this.items.Count; i++)
            {
                this.items[i].Disable();
            }

            var rewards = BackendEx.CalcRewards(App.Match.Damage, App.Match.Kills);
            // Slots are fixed by reward type, not packed: exp 0, silver 1, gold 2, points 3,
            // silver chests 4. The index advances even when a reward is zero, so with only gold
            // the slot at index 2 is filled. At least five reward items must exist under itemsBox.
            var emptySlot = 0;
            if (rewards.exp > 0)
            {
                this.items[emptySlot].SetExp(rewards.exp);
            }

            emptySlot++;
            if (rewards.money.Silver > 0)
            {
                this.items[emptySlot].SetMoneySilver(rewards.money.Silver);
            }

            emptySlot++;
            if (rewards.money.Gold > 0)
            {
                this.items[emptySlot].SetMoneyGold(rewards.money.Gold);
            }

            emptySlot++;
            if (rewards.money.Point > 0)
            {
                this.items[emptySlot].SetMoneyPoints(rewards.money.Point);
            }

            emptySlot++;
            if (rewards.chests.Silver > 0)
            {
                this.items[emptySlot].SetChestSilver(rewards.chests.Silver);
            }
        }
    }
}
