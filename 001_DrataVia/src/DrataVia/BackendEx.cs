/*
 * Static helpers that read server data from App.Backend and App.Purchaser for the client. They
 * turn battle damage and kills into silver, experience and gold, report the time left on the
 * commercial chest period, and check which purchase offers are open. They also map ship indices
 * and cannonball types to backend values and find exchange entries. The offer methods reassign the
 * shared static offers list from App.Purchaser on every call.
 */
#region Импорты

using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Data;
using Common.Client.Extension;
using Common.Models.Reward;
using UnityEngine;
using Warship;
using Warship.Models;
using Warship.Models.Builders;
using Warship.Models.Data.Awards;
using Warship.Models.Rewards;
using Warship.Models.State;
using Warship.Models.State.Awards;
using Warship.Models.State.Resources;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Rest.Contracts.Common;
using Warship.Rest.Contracts.Requests.Commands;
using Warship.Rest.Contracts.Responses.Exchanges;
using Warship.Runtime.Entity;
using Warship.Runtime.Utils;

#endregion

namespace DrataVia
{
    using Warship.Models.Data;
    public static class BackendEx
    {
        private static List<ProductData> offers;
        public static bool offersIsCached = false;
        private static bool conditionalResultProduct_0;
        private static bool conditionalResultProduct_1;
        
        public static RewardsData CalcRewards(int damage, int kills)
        {
            RewardsData _rewardsData = new RewardsData();
            _rewardsData.money = new Money();
            _rewardsData.chests = new Chests();

            // The mode's award tables are looked up by the match's overridden mode index.
            var mode = App.Backend.Modes[App.Match.OverridedMode];

            var multipliers = App.Backend.GetMoraleMult(mode);
            // Morale multiplier times the commercial factor, which depends on premium status and
            // on whether the doubled reward was taken; the same value starts out as both the
            // silver and the experience multiplier.
            multipliers *= BattleAwards.Commercial(App.Backend.IsPremium, App.UI.AdditionalReward.isTakedX2);

            var moralemultipliers = new MultiplierAward
            {
                Experience = multipliers,
                Silver = multipliers
            };

            var ship = App.Backend.PlayerData.Read<StateShip>($"ships/{App.Backend.CurrentShip}");

            if (ship != null)
            {
                // Ship effects get the multiplier object before any reward below is computed from
                // it; with no ship state this step is skipped.
                BattleEntityBuilder.ApplyEffects(App.Backend.PlayerData, ship, moralemultipliers);
            }
            BattleDamageReward reward_damage;

            if (App.Backend.IsPremium)
            {
                // Only the first reward of the premium or casual table is used, and the explicit
                // cast throws if that reward is not a BattleDamageReward.
                reward_damage = (BattleDamageReward)mode.Awards.Main.Premium.Rewards.First();
            }
            else
            {
                reward_damage = (BattleDamageReward)mode.Awards.Main.Casual.Rewards.First();
            }

            var moneyReward = new MoneyReward
            {
                Kind = "silver",
                Value = (int)Math.Ceiling(damage * reward_damage.Silver * moralemultipliers.Silver),
            };
            var experienceReward = new ExperienceReward
            {
                Value = (int)Math.Ceiling(damage * reward_damage.Experience * moralemultipliers.Experience),
            };

            _rewardsData.exp = experienceReward.Value;
            _rewardsData.money.Silver = moneyReward.Value;
            // Gold depends only on kills and the backend kill reward; no multiplier applies to it.
            _rewardsData.money.Gold = kills * App.Backend.KillReward.Value;

            return _rewardsData;
        }
        public static TimeSpan GetBronzeChestCommercialTimeLeft()
        {
            var counters = App.Backend.Awards.Commercial.Counters;
            var state = App.Backend.PlayerData.Player.Awards.Commercial;

            if (state.PerPeriod == null)
            {
                // With no per-period state there is no running period, so zero time is left.
                return new TimeSpan(0);
            }

            // End of the period minus now: period start plus Period seconds. The result is
            // negative once the period has passed.
            return state.PerPeriod.Time.AddSeconds(counters.PerPeriod.Period) - DateTime.UtcNow;
        }
        public static bool IsOfferAvailable()
        {
            return GetOffer() != null;
        }

        public static ProductData GetOffer()
        {
            offers = App.Purchaser.Offers;
            if (offers != null)
            {
                // Only the first two offers are considered, and the first one wins. Each must be
                // inside its time span and meet its condition. A null list gives null.
                if (offers[0].IsInTimeSpan() && offers[0].GetConditionResult())
                {
                    return offers[0];
                }
                else if (offers[1].IsInTimeSpan() && offers[1].GetConditionResult())
                {
                    return offers[1];
                }
            }

            return null;
        }

        public static bool CheckOffersAvailability()
        {
            offers = App.Purchaser.Offers;
            if (offers[0].IsInTimeSpan() && offers[0].GetConditionResult())
            {
                return true;
            }
            else if (offers[1].IsInTimeSpan() && offers[1].GetConditionResult())
            {
                return true;
            }
            else if (offers.Count > 2)
            {
                for (int i = 2; i < offers.Count; i++)
                {
                    if (offers[i].GetConditionResult())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        public static bool WasRealMoneySpent()
        {
            // Any recorded last-donation time later than DateTime.MinValue counts as real money
            // having been spent.
            return App.Backend.PlayerData.Player.Statistics.LastDonate > DateTime.MinValue;
        }

        public static FlagType GetShipFlag(this int shipIndex)
        {
            // Extension on a ship index; a ship the player does not own yields FlagType.Default.
            if (App.Backend.PlayerData.Player.Ships.ContainsKey(shipIndex))
            {
                return (FlagType)App.Backend.PlayerData.Player.Ships[shipIndex].Flag;
            }
            else
            {
                return FlagType.Default;
            }
        }

        public static SailsSkinType GetShipSkin(this int shipIndex)
        {
            // A ship the player does not own yields SailsSkinType.Default.
            if (App.Backend.PlayerData.Player.Ships.ContainsKey(shipIndex))
            {
                return (SailsSkinType)App.Backend.PlayerData.Player.Ships[shipIndex].Skin;
            }
            else
            {
                return SailsSkinType.Default;
            }
        }
        public static int GetPremiumShipSilverPercentBonus(int shipId)
        {
            // Converts the premium silver multiplier of mode 0 into a percent, rounded up: 0.123
            // gives 12.3 and returns 13.
            return Mathf.CeilToInt(100 * (float)RewardHelper.GetPremEffectMultiplier(App.Backend.PlayerData, App.Backend.Modes[0], shipId).Silver);
        }
        public static int GetBallSpeed(this CannonballType type)
        {
            if (type == CannonballType.Normal)
            {
                return App.Backend.CannonballTypes.Normal.Speed;
            }
            else if (type == CannonballType.Bomb)
            {
                return App.Backend.CannonballTypes.Bomb.Speed;
            }
            else if (type == CannonballType.Chain)
            {
                return App.Backend.CannonballTypes.Chain.Speed;
            }
            else if (type == CannonballType.Support)
            {
                return App.Backend.CannonballTypes.Support.Speed;
            }
            else
            {
                // An unrecognised type is logged as an error and gets speed 0.
                Debug.LogError("Unknown ball speed for type " + type);
                return 0;
            }
        }

        public static ExchangeResponse GetExchanger(ExchangePriceType source, ExchangePriceType target)
        {
            // Returns null when the backend or its exchange list is missing or empty. Otherwise it
            // returns the first exchange with that source and target price type, or null if there
            // is none.
            if (App.Backend == null || App.Backend.ExchangesData == null || App.Backend.ExchangesData.Count == 0)
            {
                return null;
            }

            return App.Backend.ExchangesData.FirstOrDefault(exchange => exchange.SourcePrice == source && exchange.TargetPrice == target);
        }
        public static ExchangeResponse GetExchanger(ExchangeRequest request)
        {
            if (App.Backend == null || App.Backend.ExchangesData == null || App.Backend.ExchangesData.Count == 0)
            {
                return null;
            }

            // Matches only on the request's exchange id; null when nothing matches.
            return App.Backend.ExchangesData.FirstOrDefault(exchange => exchange.Id == request.ExchangeId);
        }
    }
}
