/*
 * Builds analytics events for the game's economy, battles, tutorial, ads and settings, and passes
 * them to App.Analytics. Each public method other than BareAppMetricaEvent fills a fresh parameter
 * dictionary with event-specific keys. It then merges in the shared player snapshot from
 * AppendParameters and calls App.Analytics.Event, which the null-conditional calls silently skip
 * when App.Analytics is missing. Only Event, FinishedTutorialStep and SkippedTutorialStep also
 * call ForceSend. BareAppMetricaEvent bypasses App.Analytics and the shared fields and reports to
 * AppMetrica directly. Every merge uses Dictionary.Add, so event-specific keys must not repeat a
 * shared key, and App.Backend player data must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.Rest.Contracts.Responses;


namespace DrataVia
{
    /// <summary>
    /// Stateless helper: each call builds and sends one event, and nothing is kept between calls.
    /// </summary>
    public static class AnalyticsData
    {
        /// <summary>
        /// One before/after pair for a setting, consumed by SettingsChanged.
        /// </summary>
        public class SettingChange
        {
            /// <summary>
            /// Left null unless set; SettingsChanged concatenates it as-is, so a null contributes
            /// nothing between the slashes.
            /// </summary>
            public string OldValue;
            /// <summary>
            /// Defaults to string.Empty, which SettingsChanged treats as "not changed" and skips,
            /// so a change is reported only once NewValue is assigned a non-empty string.
            /// </summary>
            public string NewValue = string.Empty;
        }
        
        /// <summary>
        /// The member names become the text of settings_parameter and also the sort key in
        /// SettingsChanged, so renaming a member changes both the reported value and the order.
        /// </summary>
        public enum SettingType
        {
            Control,
            SoundVolume,
            MusicVolume,
            Sensitivity,
            Language,
            GoodWater
        }

        /// <summary>
        /// Reports straight to AppMetrica without the shared player fields, so it can be used
        /// before backend data exists.
        /// </summary>
        public static void BareAppMetricaEvent(string eventName, Dictionary<string, object> eventParameters = null)
        {
            Debug.Log($"{nameof(AnalyticsData)} Generic Bare Event: eventName = {eventName}, params = {eventParameters}");
            // A null parameter set selects the name-only ReportEvent overload rather than sending
            // an empty dictionary.
            if (eventParameters == null)
                AppMetrica.Instance?.ReportEvent(eventName);
            else
                AppMetrica.Instance?.ReportEvent(eventName, eventParameters);
            // Flushes the AppMetrica buffer immediately after every report instead of waiting for
            // the SDK's own batching.
            AppMetrica.Instance?.SendEventsBuffer();
            
            // The error is only logged; the report and flush above were already skipped by the
            // null-conditional calls when the instance is missing.
            if (AppMetrica.Instance == null)
                Debug.LogError("AppMetrica.Instance == null!");
        }

        /// <summary>
        /// Generic event through App.Analytics with the shared player fields added and an immediate
        /// ForceSend.
        /// </summary>
        public static void Event(string eventName, Dictionary<string, object> eventParameters = null)
        {
            Debug.Log($"{nameof(AnalyticsData)} Generic Event: eventName = {eventName}, params = {eventParameters}");
            // When the caller supplies a dictionary it is not copied: the shared keys are added
            // into the caller's own instance, so passing the same dictionary to a second call
            // makes Add throw on the repeated keys.
            if (eventParameters == null)
                eventParameters = new Dictionary<string, object>();
            // Throws ArgumentException if the caller already used any shared key such as "level"
            // or "payer".
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
            App.Analytics?.ForceSend();
            
            if (App.Analytics == null)
                Debug.LogError("App.Analytics == null");
        }

        /// <summary>
        /// Shard currency movement; amount is sent unchanged, so the sign the caller passes is the
        /// sign reported.
        /// </summary>
        public static void ChangeShards(string itemId, int amount, string screen, string category)
        {
            Debug.Log($"{nameof(AnalyticsData)} ChangeShards: itemId = {itemId}, amount = {amount}, screen = {screen}, category = {category}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "shards_currency";
            eventParameters.Add("item_id", itemId);
            eventParameters.Add("value", amount);
            eventParameters.Add("screen", screen);
            eventParameters.Add("category", category);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Workshop action event that also records the current shipyard level read from the UI.
        /// </summary>
        public static void WorkshopEvent(string itemId, string action, string currency, int amount)
        {
            Debug.Log($"{nameof(AnalyticsData)} WorkshopEvent: itemId = {itemId}, action = {action}, currency = {currency}, amount = {amount}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "workshop";
            eventParameters.Add("item_id", itemId);
            eventParameters.Add("action", action);
            eventParameters.Add("currency", currency);
            eventParameters.Add("value", amount);
            // Reads the level through App.UI, so the shipyard UI object must exist when this is
            // called.
            eventParameters.Add("workshop_level", App.UI.NewUiShipYard.GetCurrentShipyardLevel());
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Reports a currency change from a MoneyPrice; the event name depends on the currency kind
        /// and the value is the negated price.
        /// </summary>
        public static void ChangeMoney(
            string path,
            string category,
            Common.Models.Price.MoneyPrice price,
            string windowName)
        {
            Debug.Log($"{nameof(AnalyticsData)} SpendMoney: path = {path}" +
                $", price.Kind = {price.Kind}, -price.Value = {-price.Value}" +
                $", windowName = {windowName}");
            var eventParameters = new Dictionary<string, object>();

            // Mapping examples: "silver" gives soft_currency, "gold" gives hard_currency, and both
            // "ruby" and "point" give ruby_currency.
            var eventName = string.Empty;
            switch (price.Kind) //this horror is because of trash in data, yet costs of item are still countable
            {
                case "silver":
                    eventName = "soft_currency";
                    break;
                case "gold":
                    eventName = "hard_currency";
                    break;
                case "ruby": //may be both of type
                case "point":
                    eventName = "ruby_currency";
                    break;
                // Unknown kinds still produce an event, named from the kind itself, so "bronze"
                // would be sent as "bronze_currency" after the error log.
                default:
                    Debug.LogError($"{nameof(AnalyticsData)} SpendMoney: price.Kind = " + price.Kind + " - this is unknown kind of money");
                    eventName = price.Kind + "_currency"; 
                    break;
            }

            eventParameters.Add("item_id", path);
            // Negated so a price of 50 is reported as -50, i.e. money leaving the balance.
            eventParameters.Add("value", -price.Value);
            eventParameters.Add("category", category);
            eventParameters.Add("screen", windowName);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
            
            //do not force send - it's only for accounting, no need to send event ASAP
        }

        /// <summary>
        /// In-app purchase event built from the store product's id, currency code, localized price
        /// and transaction id.
        /// </summary>
        public static void Purchase(ProductData productData)
        {
            Debug.Log($"{nameof(AnalyticsData)} Purchase: inapp_id = " + productData.id +
                ", transaction_id = " + productData.prod.transactionID + 
                ", price = " + productData.localizedPrice);
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "transaction";
            eventParameters.Add("inapp_id", productData.id);
            eventParameters.Add("currency", productData.isoCurrencyCode);
            // The price is sent as text produced by ToString on the localized price, not as a
            // number.
            eventParameters.Add("price", productData.localizedPrice.ToString());
            eventParameters.Add("transaction_id", productData.prod.transactionID);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Shared player snapshot appended to every event; a fresh dictionary is built per call, so
        /// values reflect backend state at the moment of sending.
        /// </summary>
        private static Dictionary<string, object> AppendParameters()
        {
            // premium_status is the premium end time minus server "now", rounded up to whole days:
            // 1.2 days left gives 2, and premium that ended 3.5 days ago gives -3. reg_date uses
            // ToShortDateString, so its format follows the current culture.
            return new Dictionary<string, object>
            {
                { "level", App.Backend.PlayerLevel },
                { "profileID", App.Backend.PlayerData.Player.Id },
                { "battles", App.Backend.Battles },
                { "premium_status", Mathf.CeilToInt((float)(App.Backend.PlayerData.Player.Premium.EndTime - App.Backend.PlayerData.Now).TotalDays) },
                { "reg_date", App.Backend.PlayerData.Player.Statistics.InitializeTime.ToShortDateString() },
                { "payer", BackendEx.WasRealMoneySpent() }
            };
        }

        /// <summary>
        /// Chest opening event with the chest kind and the reward name as given by the caller.
        /// </summary>
        public static void ChestOpen(string chestKind, string rewardName)
        {
            Debug.Log($"{nameof(AnalyticsData)} ChestOpen: chestKind = " + chestKind + ", rewardName = " + rewardName);
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "open_chest";
            eventParameters.Add("type",chestKind);
            eventParameters.Add("reward", rewardName);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Premium activation; the duration is reported in minutes exactly as passed.
        /// </summary>
        public static void PremiumAdd(int minutes)
        {
            Debug.Log($"{nameof(AnalyticsData)} PremiumAdd: value = {minutes}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "premium_activation";
            eventParameters.Add("minutes", minutes);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }
        
        /// <summary>
        /// Same shape as PremiumAdd but under its own event name for the corsair patent.
        /// </summary>
        public static void CorsairPatentAdd(int minutes)
        {
            Debug.Log($"{nameof(AnalyticsData)} CorsairPatentAdd: value = {minutes}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "corsair_patent_activation";
            eventParameters.Add("minutes", minutes);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Video ad result; when no reward is granted the defaults send reward_type "no_reward" and
        /// reward_count "0".
        /// </summary>
        public static void VideoAdsWatchResult(
            ShowResult result, 
            string place, 
            string rewardType = "no_reward",
            int rewardValue = 0)
        {
            Debug.Log($"{nameof(AnalyticsData)} {nameof(VideoAdsWatchResult)}: result = {result}, place = {place}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "video_ads_watch";
            eventParameters.Add("placement", place);
            eventParameters.Add("result", result.ToString());
            eventParameters.Add("reward_type", rewardType);
            // reward_count is sent as a string, unlike the numeric values used in most other
            // events.
            eventParameters.Add("reward_count", rewardValue.ToString());
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Upgrade attempt for a weapon stat on a ship, with the outcome encoded as text.
        /// </summary>
        public static void CannonUpgradeResult(bool result, string ship, string weapon, string stat_name, int stat_lvl)
        {
            Debug.Log($"{nameof(AnalyticsData)} {nameof(CannonUpgradeResult)}: result = {result}, ship = {ship}, weapon = {weapon}, stat_name = {stat_name}, stat_lvl = {stat_lvl}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "upgrade_attempt";
            // The bool becomes "success" or "fail" rather than true/false.
            eventParameters.Add("result", result ? "success" : "fail");
            eventParameters.Add("ship", ship);
            eventParameters.Add("weapon", weapon);
            eventParameters.Add("stat", stat_name);
            eventParameters.Add("stat_lvl", stat_lvl);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Same ship/stat/level keys as CannonUpgradeResult but for the start of a ship upgrade;
        /// unlike most methods it writes no debug log.
        /// </summary>
        public static void ShipUpgradeStart(string ship, string stat_name, int stat_lvl)
        {
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "ship_upgrade";
            eventParameters.Add("ship",  ship);
            eventParameters.Add("stat", stat_name);
            eventParameters.Add("stat_lvl", stat_lvl);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Level-up event carrying the three currency balances supplied by the caller.
        /// </summary>
        public static void NewLevel(int hard_balance, int soft_balance, int ruby_balance)
        {
            Debug.Log($"{nameof(AnalyticsData)} {nameof(NewLevel)}: hard_balance = {hard_balance}, soft_balance = {soft_balance}, ruby_balance = {ruby_balance}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "level_up";
            eventParameters.Add("hard_balance", hard_balance);
            eventParameters.Add("soft_balance", soft_balance);
            eventParameters.Add("ruby_balance", ruby_balance);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Battle start event; the match must be non-null because its fields are read directly.
        /// </summary>
        public static void BattleStart(Match match)
        {
            Debug.Log($"{nameof(AnalyticsData)} {nameof(BattleStart)}: match.RoomName = {match.RoomName}, game_mode = {(BattleModes)match.SelectedMode}, map = {match.MapName}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "player_battle_start";
            
            eventParameters.Add("battle_id", match.RoomName);
            // SelectedMode is cast to BattleModes and sent as the enum name; a value with no named
            // member is sent as its number.
            eventParameters.Add("game_mode", ((BattleModes)match.SelectedMode).ToString());
            eventParameters.Add("map", match.MapName);
            eventParameters.Add("morale", App.Backend.PlayerMorale);
            // Translates the active input scheme into the lowercase control_mode text.
            switch (App.BattleInput.CurrentInput)
            {
                case TypeControl.Classic:
                    eventParameters.Add("control_mode", "classic");
                    break;
                case TypeControl.Hybrid:
                    eventParameters.Add("control_mode", "hybrid");
                    break;
                case TypeControl.Steering:
                    eventParameters.Add("control_mode", "steering");
                    break;
                default:
                    // Any control type other than the three listed throws here, before anything is
                    // sent, so adding a TypeControl member needs a case here and in BattleEnd.
                    throw new ArgumentOutOfRangeException();
            }

            // Merged after the battle keys, so none of the battle keys may equal a shared key.
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));

            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Reason a player left a battle; BattleEnd sends the member name, e.g. "CloseGame".
        /// </summary>
        public enum QuitReason
        {
            Disconnect,
            Leave,
            CloseGame,
            Normal,
            NoShips
        }
        
        /// <summary>
        /// Battle finish event; the per-match statistics are added only when a match is supplied.
        /// </summary>
        public static void BattleEnd(Match match, QuitReason quitReason = QuitReason.Normal)
        {
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "player_battle_finish";
            
            // finish_reason is recorded first, so it is present even when match is null.
            eventParameters.Add("finish_reason", quitReason.ToString());
            Debug.LogFormat($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: finish_reason = " + quitReason, Array.Empty<object>());
            // Same control_mode mapping and throwing default as in BattleStart.
            switch (App.BattleInput.CurrentInput)
            {
                case TypeControl.Classic:
                    eventParameters.Add("control_mode", "classic");
                    break;
                case TypeControl.Hybrid:
                    eventParameters.Add("control_mode", "hybrid");
                    break;
                case TypeControl.Steering:
                    eventParameters.Add("control_mode", "steering");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Battle statistics block: times in whole seconds, damage, kills, consumable counts,
            // result and computed rewards.
            if (match != null)
            {
                Debug.Log($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: match.RoomName = {match?.RoomName}" +
                    $", game_mode = {(BattleModes) match?.SelectedMode}" +
                    $", quitReason = {quitReason}");
                
                eventParameters.Add("battle_id", match.RoomName);
                eventParameters.Add("damage", match.Damage);
                // Casting TotalSeconds to int truncates, so 95.9 seconds is reported as 95.
                eventParameters.Add("duration", (int) match.MatchTime.TotalSeconds);
                eventParameters.Add("ship_lifetime", (int) match.SurvivalTime.TotalSeconds);
                Debug.LogFormat($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: time until death (seconds) = {(int) match.SurvivalTime.TotalSeconds}", Array.Empty<object>());
                Debug.LogFormat($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: time until drop from match (seconds) = {(int) match.MatchTime.TotalSeconds}", Array.Empty<object>());
                eventParameters.Add("game_mode", ((BattleModes)match.SelectedMode).ToString());
                eventParameters.Add("control_mode_change", match.InputModeChangedTimes);

                // Per-mode time totals; all three of Classic, Hybrid and Steering must be keys, or
                // the indexers below throw.
                var info = match.InputModeTimeUsed;
                // Tops up the currently active mode with the time since the last control change,
                // which has not been counted yet. Example: Classic 120.7, Hybrid 0, Steering 30,
                // current mode Steering and last change 15 seconds ago gives "120/0/45".
                if (match != null)
                    if (match.LastTimeControlsChanged != App.Backend.PlayerData.Now && info.ContainsKey(App.BattleInput.CurrentInput))
                        info[App.BattleInput.CurrentInput] += (App.Backend.PlayerData.Now - match.LastTimeControlsChanged).TotalSeconds;
                
                // Order is always Classic/Hybrid/Steering, each truncated to whole seconds.
                var res = $"{(int) info[TypeControl.Classic]}/{(int) info[TypeControl.Hybrid]}/{(int) info[TypeControl.Steering]}";
                eventParameters.Add("control_mode_time", res);
                Debug.LogFormat($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: control_mode_time (seconds) = " + res, Array.Empty<object>());

                eventParameters.Add("kills", match.Kills);
                eventParameters.Add("map", match.MapName);
                // ConsumablesConsumedAmount must contain Plank, Sailcloth and SpeedBuff, or the indexer
                // throws.
                var consumes = 
                    $"{match.ConsumablesConsumedAmount[ConsumeType.Plank]}/{match.ConsumablesConsumedAmount[ConsumeType.Sailcloth]}/{match.ConsumablesConsumedAmount[ConsumeType.SpeedBuff]}";
                eventParameters.Add("abilities_usage", consumes);
                Debug.LogFormat($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: abilities_usage (Hull/Sail/Speed) = " + consumes, Array.Empty<object>());

                eventParameters.Add("player_result", match.Result.ToString());
                // Rewards are recomputed locally from damage and kills via BackendEx.CalcRewards
                // rather than read from a server result.
                var currentRewards = BackendEx.CalcRewards(match.Damage, match.Kills);
                eventParameters.Add("soft_reward", currentRewards.money.Silver);
                eventParameters.Add("hard_reward", currentRewards.money.Gold);
                eventParameters.Add("exp_reward", currentRewards.exp);
            }
            
            // Converts the morale multiplier for the match's mode into a percent bonus: a
            // multiplier of 1.25 gives 25 and 0.9 gives -10, rounded to the nearest integer. It
            // reads match.SelectedMode outside the null check above.
            int bonus = Mathf.RoundToInt(((float)App.Backend?.GetMoraleMult(App.Backend.Modes[match.SelectedMode]) - 1) * 100);
            eventParameters.Add("reward_bonus", bonus);
            
            // Reports the name of the ship at CurrentShipIndex, the ship selected in the backend,
            // not a ship taken from the match.
            eventParameters.Add("ship_name", App.Backend?.Ships[App.Backend.CurrentShipIndex]?.Name);
            Debug.Log($"{nameof(AnalyticsData)} {nameof(BattleEnd)}: ship_name = {App.Backend?.Ships[App.Backend.CurrentShipIndex]?.Name}");
            
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Per-ship event with the ship's lifetime, damage, kills, equipment and upgrade levels,
        /// read from the backend player record keyed by ship.Dummy.Id.
        /// </summary>
        public static void ShipSpawn(Match match, Ship ship)
        {
            Debug.Log($"{nameof(AnalyticsData)} {nameof(ShipSpawn)}:");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "ship_spawn";
            
            // A null match throws, while a null ship only logs and returns without sending any
            // event.
            if(match == null)
                throw new NullReferenceException("match is null, check prerequisites");
            if (ship == null)
            {
                Debug.LogError("Analytics: ShipSpawn: ship == null!");
                return;
            }
        
            eventParameters.Add("battle_id", match.RoomName);
            eventParameters.Add("ship_name", ship.ShipName);
            // Hull, sail and wheel levels are joined as "hull/sail/wheel", e.g. "3/2/1".
            int hullLvl = App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Hull.Level;
            int sailsLvl = App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Sail.Level;
            int handweelLvl = App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Handweel.Level;
            var shipLvls = $"{hullLvl}/{sailsLvl}/{handweelLvl}";
            eventParameters.Add("ship_levels", shipLvls);
            eventParameters.Add("ship_lifetime", (int) match.ShipSurvivalTime.TotalSeconds);
            eventParameters.Add("damage", match.ShipDamage);
            eventParameters.Add("kills", match.ShipKills);
            var mainWeapon = App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Main.Installed;
            var suppWeapon = App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Support.Installed;
            eventParameters.Add("ship_equip", $"{mainWeapon}/{suppWeapon}");
            // Any main weapon id other than "ft36" takes the Ft42 state, so only those two main
            // weapons are distinguished.
            var mainWeaponState = mainWeapon == "ft36" 
                ? App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Main.Ft36 
                : App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Main.Ft42;
            var mainWeaponLvls = $"{mainWeaponState.Damage.Level}/{mainWeaponState.Range.Level}/{mainWeaponState.Reload.Level}";
            // Likewise any support id other than "ft8" takes the Ft14 state.
            var suppWeaponState = suppWeapon == "ft8"
                ? App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Support.Ft8
                : App.Backend.PlayerData.Player.Ships[ship.Dummy.Id].Support.Ft14;
            var suppWeaponLvls = $"{suppWeaponState.Damage.Level}/{suppWeaponState.Range.Level}/{suppWeaponState.Reload.Level}";
            // Six values: damage/range/reload for the main weapon, then the same three for the
            // support weapon, e.g. "4/3/2/1/1/0".
            eventParameters.Add("ship_equip_levels", $"{mainWeaponLvls}/{suppWeaponLvls}");
            // This sum includes Chain, Support and Normal damage, so the first value is the total
            // across these three types and the second is Support alone.
            var chainShotDamage =
                match.ShipDamageByCannonballType[CannonballType.Chain] +
                match.ShipDamageByCannonballType[CannonballType.Support] +
                match.ShipDamageByCannonballType[CannonballType.Normal];
            var default_shot_damage = match.ShipDamageByCannonballType[CannonballType.Support];
            eventParameters.Add("ship_equip_damage", $"{chainShotDamage}/{default_shot_damage}");
            // Seconds from match start to this spawn, truncated to an int.
            eventParameters.Add("spawn_time", (int) match.ShipSpawnTimeFromMatchStart.TotalSeconds);
            // Same match-wide consumable counts (Plank/Sailcloth/SpeedBuff) as in BattleEnd, and
            // the dictionary must contain all three keys.
            var consumes = 
                $"{match.ConsumablesConsumedAmount[ConsumeType.Plank]}/{match.ConsumablesConsumedAmount[ConsumeType.Sailcloth]}/{match.ConsumablesConsumedAmount[ConsumeType.SpeedBuff]}";
            eventParameters.Add("abilities_usage", consumes);
            
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Completed tutorial step; any extra parameters are sent alongside the step id and the
        /// event is flushed at once.
        /// </summary>
        public static void FinishedTutorialStep(TutorialEnums stepNumber, string stepName, Dictionary<string, object> additionalParams = null)
        {
            Debug.Log($"{nameof(AnalyticsData)} tutorial: stepNumber = {stepNumber}, stepEndName = {stepName}, additional params length = {additionalParams?.Count ?? 0}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "tutorial";
            
            // The enum value is zero-padded to three digits and joined to the name: step 7 named
            // "intro" gives "007_intro".
            var updatedStepName = $"{(int) stepNumber:D3}" + "_" + stepName;
            Debug.Log($"{nameof(AnalyticsData)} tutorial: finalString = " + updatedStepName);
            eventParameters.Add("step", updatedStepName ?? "");

            // Extra parameters are added with Add, so a key repeating "step" or any shared key
            // throws before the event is sent.
            if (additionalParams != null)
            {
                foreach(var param in additionalParams)
                    Debug.Log($"Added params: {param.Key} = {param.Value}");
                
                additionalParams.ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            }
            
            // Shared fields go in last, after the caller's extras.
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
            App.Analytics?.ForceSend();
        }
        
        /// <summary>
        /// Skipped battle tutorial step; only the numeric step id is sent, and stepName and
        /// segmentName appear only in the log.
        /// </summary>
        public static void SkippedTutorialStep(TutorialEnums stepType, string stepName, string segmentName)
        {
            Debug.Log($"{nameof(AnalyticsData)} SKIP TutorialStep: stepNumber = {stepType}, stepEndName = {stepName}, segmentName = {segmentName}");

            // segmentName оставил для сохранения контекста в списках параметров метода вызова +
            // в пример, если в будущем появятся другие сегменты, которые можно будет таким же макаром навсегда закрыть
            
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "skip_battle_tutorial";
            
            // Two-digit padding here, unlike the three digits in FinishedTutorialStep: step 7
            // gives "07".
            var updatedStepName = $"{(int) stepType:D2}";
            Debug.Log($"{nameof(AnalyticsData)} TutorialStep: finalString = " + updatedStepName);
            eventParameters.Add("step", updatedStepName ?? "");

            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
            App.Analytics?.ForceSend();
        }
        
        /// <summary>
        /// Battle button press; the event carries only the shared player fields.
        /// </summary>
        public static void GoToBattleButtonClick()
        {
            Debug.Log($"{nameof(AnalyticsData)} GoToBattleButtonClick");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "button_click_battle";
            
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Collapses several setting changes into one settings_change event with slash-joined
        /// names, old values and new values in matching positions.
        /// </summary>
        public static void SettingsChanged(Dictionary<SettingType, SettingChange> changes, string source)
        {
            var eventParameters = new Dictionary<string, object>();

            string eventName = "settings_change";
            string paramNames = string.Empty;
            string oldValues = string.Empty;
            string newValues = string.Empty;
            // Sorted by enum name text, giving Control, GoodWater, Language, MusicVolume,
            // Sensitivity, SoundVolume. The dictionary must not be null, since OrderBy throws on
            // null.
            foreach (var change in changes.OrderBy(pair => pair.Key.ToString()))
            {
                // Entries whose NewValue is still string.Empty are skipped; a null NewValue is not
                // equal to string.Empty and is included.
                if (change.Value.NewValue == string.Empty)
                    continue;
                
                paramNames += change.Key.ToString();
                paramNames += '/';
                oldValues += change.Value.OldValue;
                oldValues += '/';
                newValues += change.Value.NewValue;
                newValues += '/';
            }
            // Nothing is sent and nothing is logged when every entry was skipped. Example:
            // Language "en"→"ru" and SoundVolume "0.5"→"1" give "Language/SoundVolume", "en/0.5"
            // and "ru/1".
            if (paramNames != string.Empty)
            {
                // Removes the trailing separator that the loop appends after each entry.
                paramNames = paramNames.TrimEnd('/');
                oldValues = oldValues.TrimEnd('/');
                newValues = newValues.TrimEnd('/');
                Debug.Log($"{nameof(AnalyticsData)} SettingChanged: source = {source}, paramNames = {paramNames}, paramStartValues = {oldValues}, paramEndValues = {newValues}");

                eventParameters.Add("settings_parameter", paramNames);
                eventParameters.Add("start_mode", oldValues);
                eventParameters.Add("finish_mode", newValues);
                eventParameters.Add("settings_placement", source);
            
                AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
                App.Analytics?.Event(eventName, eventParameters);
            }
        }
        /// <summary>
        /// Single-setting variant that sends the same event name and keys as SettingsChanged, with
        /// no empty-value filtering.
        /// </summary>
        public static void SettingChanged(string paramName, string paramStartValue, string paramEndValue, string source)
        {
            Debug.Log($"{nameof(AnalyticsData)} SettingChanged: source = {source}, paramName = {paramName}, paramStartValue = {paramStartValue}, paramEndValue = {paramEndValue}");
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "settings_change";
            eventParameters.Add("settings_parameter", paramName);
            eventParameters.Add("start_mode", paramStartValue);
            eventParameters.Add("finish_mode", paramEndValue);
            eventParameters.Add("settings_placement", source);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }

        /// <summary>
        /// Battle performance summary; the averages and minimum FPS are rounded, while mode_fps and
        /// max_ping are passed through unchanged.
        /// </summary>
        public static void BattlePerfomance(BattlePerfomanceStatistics statistics)
        {
            var eventParameters = new Dictionary<string, object>();

            const string eventName = "battle_performance";
            // Mathf.RoundToInt rounds halves to even, so an average of 30.5 FPS is sent as 30.
            eventParameters.Add("avg_fps", Mathf.RoundToInt(statistics.avgFPS));
            eventParameters.Add("min_fps", Mathf.RoundToInt(statistics.minFPS));
            eventParameters.Add("mode_fps", statistics.modeFPS);
            eventParameters.Add("avg_ping", Mathf.RoundToInt(statistics.avgPhotonPing));
            eventParameters.Add("max_ping", statistics.maxPhotonPing);
            eventParameters.Add("battle_id", statistics.roomName);
            AppendParameters().ToList().ForEach(param => eventParameters.Add(param.Key, param.Value));
            App.Analytics?.Event(eventName, eventParameters);
        }
    }
}
