/*
 * Gathers one ship's display data (price, unlock condition, stats, upgrade levels and costs) from
 * App.Backend's ship catalogue and the player's data into public fields that a UI reads.
 * SetShipForUI is the entry point: it reads catalogue values and resolves the shop entry. For
 * owned ships it also fills current and next upgrade levels, then derives speed, turning, cannon
 * stats and a damage summary. Many methods read fields filled earlier: the cannon cases of UpCost
 * and GetUpgradePrice index by the nextLvl* fields, and CurrentDmg and SetDmgReloadSpeedHandWheel
 * index by lvl* and currentLvl* fields, so SetNextAndCurrentLvlsOfUpgrades must run first.
 * Favorites are kept apart, as one JSON list of ship ids in PlayerPrefs shared by every instance.
 */
using Common.Client.Data;
using Common.Models.Price;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Warship.Models.Data.Market;
using Warship.Models.Data.Ship;
using Warship.Models.Prices;
using Warship.Models.Rewards;
using static ShipNationsData;
using UnityEngine;

namespace DrataVia {
	/// <summary>
	/// Holds state for one ship at a time; calling SetShipForUI with another id overwrites most
	/// fields, but fields that a skipped branch would set keep the previous ship's values.
	/// </summary>
	public class UIShipInfo {

		[SerializeField] public int shipID;

		[SerializeField] public int rank;
		/// <summary>
		/// Copied from the catalogue's Fake flag in SetShipForUI; when true, SetShipForUI stops
		/// after price and condition, so stat fields are not refreshed.
		/// </summary>
		public bool IsFake { get; private set; }

		[SerializeField]
		public int category;

		public string nameOfShip;

		public int countOfCannons;

		public int numberOfSupportGuns;

		public int hullStrenght;

		public float maxSpeed;
		public float handWheel;

		/// <summary>
		/// PlayerPrefs key under which the favorite ship ids are stored as one JSON array of ints.
		/// </summary>
		private const string FAVORED_SHIPS_LIST = "FavoredShipsList";

		/// <summary>
		/// True when the three current upgrade levels sum to zero; with non-negative levels that
		/// means none has been upgraded.
		/// </summary>
		public bool NotUpgraded {
			get { return currentLvlSail + currentLvlHandWheel + currentLvlHull == 0; }
		}

		/// <summary>
		/// Same sum as NotUpgraded, returned boxed as object, e.g. hull 2, sail 1, wheel 0 gives 3;
		/// the currentLvl* fields are filled only for owned ships.
		/// </summary>
		public object TotalUpgradesLevel {
			get { return currentLvlSail + currentLvlHandWheel + currentLvlHull; }
		}

		[Header("Conditions, Price, Rewards")]
		public int shipPrice;
		/// <summary>
		/// Localized store price string, filled only for "real" prices when the purchaser finds a
		/// product for the ship.
		/// </summary>
		public string shipPremiumPrice;
		public string shipPriceType;
		public bool unLockedShip = false;
		/// <summary>
		/// Ship id demanded by a part condition, or -1 when the condition is of another kind or
		/// absent.
		/// </summary>
		public int conditionShipID;
		public string conditionType;
		public int conditionLevel;

		public int rewardID;

		/// <summary>
		/// Reads and writes the shared favorites list on every access, deserializing the whole JSON
		/// list each time; nothing is cached on the instance.
		/// </summary>
		public bool IsFavored {
			get {
				// Without the key no ship is favored yet, so the getter answers false without
				// parsing any JSON.
				if (!PlayerPrefs.HasKey(FAVORED_SHIPS_LIST)) return false;
				var favoredShipsList = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString(FAVORED_SHIPS_LIST));
				return favoredShipsList.Contains(shipID);
			}
			set {
				// First favorite: there is no list to extend, so a one-element list is written and
				// the setter returns.
				if (value && !PlayerPrefs.HasKey(FAVORED_SHIPS_LIST)) {
					var list = new List<int>();
					list.Add(shipID);
					var favoredShipsListJSON = JsonConvert.SerializeObject(list);
					PlayerPrefs.SetString(FAVORED_SHIPS_LIST, favoredShipsListJSON);
					return;
				}

				var favoredShipslist = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString(FAVORED_SHIPS_LIST));
				// When nothing can be read as a list, the setter leaves storage untouched.
				if (favoredShipslist == null) return;
				// Adds only if absent and removes only if present, so the list never holds
				// duplicates and PlayerPrefs is rewritten only when membership changes.
				if (value && !favoredShipslist.Contains(shipID)) {
					favoredShipslist.Add(shipID);
					var favoredShipsListJson = JsonConvert.SerializeObject(favoredShipslist);
					PlayerPrefs.SetString(FAVORED_SHIPS_LIST, favoredShipsListJson);
				} else if (!value && favoredShipslist.Contains(shipID)) {
					favoredShipslist.Remove(shipID);
					var favoredShipsListJson = JsonConvert.SerializeObject(favoredShipslist);
					PlayerPrefs.SetString(FAVORED_SHIPS_LIST, favoredShipsListJson);
				}
			}
		}

		/// <summary>
		/// Looks up the shipyard entry keyed "ship_{id}_buy", e.g. "ship_7_buy" for id 7, and
		/// copies its price, unlock condition and reward into fields; if the key is missing, every
		/// field keeps its previous value.
		/// </summary>
		public void CheckShipPriceAndCondition(int id) {
			Shop itemShop = App.Backend.Shipyard;
			string nameshipbuy = $"ship_{id}_buy";
			if (itemShop.ContainsKey(nameshipbuy)) {
				ShopItem item = itemShop[nameshipbuy];
				if (item.Price != null) {
					switch (item.Price.Type) {
						case "chest":
							// -1 marks a chest price rather than a money amount; shipPriceType
							// then holds the chest kind.
							shipPrice = -1;
							shipPriceType = (item.Price as ChestPrice).Kind;
							break;
						case "money":
							shipPrice = (item.Price as MoneyPrice).Value;
							shipPriceType = (item.Price as MoneyPrice).Kind;
							break;
						case "real":
							// Real-money prices come from the store product, not the shop item;
							// shipPrice is not touched in this case.
							shipPriceType = "real";
							ProductData pd = App.Purchaser.GetProductByShip(id);
							// A missing product only logs a warning, so shipPremiumPrice keeps
							// whatever it held before.
							if (pd == null) {
								Debug.LogWarningFormat("Ship Product \"{0}\" Not Found", id);
								break;
							}

							shipPremiumPrice = pd.localizedPriceString;
							break;
					}
				}

				// Reset before the switch so a non-part condition does not keep the previous
				// ship's id; conditionLevel is not reset and keeps its old value in that case.
				conditionShipID = -1;
				Common.Models.Condition.Condition condition = item.Condition;
				switch (condition) {
					case Warship.Models.Conditions.PartCondition part: {
						conditionShipID = part.Model;
						conditionLevel = part.Level;
						break;
					}
				}

				// The hard cast requires the item's reward to be a ShipBuyReward; any other reward
				// type throws InvalidCastException.
				rewardID = ((Warship.Models.Rewards.ShipBuyReward)item.Reward).Model;

				// A null condition means the ship is open to everyone, recorded as unlocked with
				// the marker type "noCondition".
				if (condition != null) {
					unLockedShip = condition.Check(App.Backend.PlayerData);
					conditionType = condition.Type;
				} else {
					unLockedShip = true;
					conditionType = "noCondition";
				}
			}
		}

		/// <summary>
		/// Owned ships show hull health at the level reported by GetLevel; unowned ships show the
		/// catalogue's level 0 health.
		/// </summary>
		private void СurrentHullStrenght(int id) {
			if (PlayerHaveThisShip(id)) {
				var level = App.Backend.PlayerData.Player.Ships[id].Hull.GetLevel(App.Backend.PlayerData);
				var health = App.Backend.Ships[id].Hull.Levels[level].Health;
				hullStrenght = health;
				return;
			}

			hullStrenght = App.Backend.Ships[id].Hull.Levels[0].Health;
		}

		/// <summary>
		/// Fills current and next levels for hull, sail, hand wheel and the four cannon kinds; each
		/// next level is current plus one, clamped to the last index of that upgrade's table, so at
		/// the top it equals the current level.
		/// </summary>
		public void SetNextAndCurrentLvlsOfUpgrades(int id) {
			PlayerData playerData = App.Backend.PlayerData;
			List<WarshipData> warShips = App.Backend.Ships;

			if (PlayerHaveThisShip(id)) {
				currentLvlHull = playerData.Player.Ships[id].Hull.Level;
				currentLvlSail = playerData.Player.Ships[id].Sail.Level;
				currentLvlHandWheel = playerData.Player.Ships[id].Handweel.Level;

				// Example: GetLevel 4 with 5 hull levels gives 4+1 >= 5, so next stays 4; GetLevel
				// 3 gives next 4.
				if (playerData.Player.Ships[id].Hull.GetLevel(playerData) + 1 >= warShips[id].Hull.Levels.Count) {
					nextLvlHull = playerData.Player.Ships[id].Hull.GetLevel(playerData);
				} else {
					nextLvlHull = playerData.Player.Ships[id].Hull.GetLevel(playerData) + 1;
				}

				if (playerData.Player.Ships[id].Sail.GetLevel(playerData) + 1 >= warShips[id].Sail.Levels.Count) {
					nextLvlSail = playerData.Player.Ships[id].Sail.GetLevel(playerData);
				} else {
					nextLvlSail = playerData.Player.Ships[id].Sail.GetLevel(playerData) + 1;
				}

				if (playerData.Player.Ships[id].Handweel.GetLevel(playerData) + 1 >= warShips[id].Handweel.Levels.Count) {
					nextLvlHandWheel = playerData.Player.Ships[id].Handweel.GetLevel(playerData);
				} else {
					nextLvlHandWheel = playerData.Player.Ships[id].Handweel.GetLevel(playerData) + 1;
				}
			}

			// SetShipForUI calls this method only for owned ships, which the cannon reads below
			// rely on since they sit outside the ownership check above.
			lvlDmgft36 = playerData.Player.Ships[id].Main.Ft36.Damage.Level;
			lvlRangeft36 = playerData.Player.Ships[id].Main.Ft36.Range.Level;
			lvlReloadft36 = playerData.Player.Ships[id].Main.Ft36.Reload.Level;

			// Same clamp against the table's Count: a level at the last entry keeps pointing at
			// itself, and UpCost and GetUpgradePrice price that entry.
			if (lvlDmgft36 + 1 >= warShips[id].Main.Ft36.Damage.Count) {
				nextLvldmgft36 = lvlDmgft36;
			} else {
				nextLvldmgft36 = lvlDmgft36 + 1; //Next Level For Current Dmg 36 Cannon
			}

			if (lvlRangeft36 + 1 >= warShips[id].Main.Ft36.Range.Count) {
				nextLvlrangeft36 = lvlRangeft36;
			} else {
				nextLvlrangeft36 = lvlRangeft36 + 1; //Next Level For Current Range 36 Cannon
			}

			if (lvlReloadft36 + 1 >= warShips[id].Main.Ft36.Reload.Count) {
				nextLvlreloadft36 = lvlReloadft36;
			} else {
				nextLvlreloadft36 = lvlReloadft36 + 1; //Next Level For Current Reload 36 Cannon
			}

			lvlDmgft42 = playerData.Player.Ships[id].Main.Ft42.Damage.Level;
			lvlRangeft42 = playerData.Player.Ships[id].Main.Ft42.Range.Level;
			lvlReloadft42 = playerData.Player.Ships[id].Main.Ft42.Reload.Level;

			if (lvlDmgft42 + 1 >= warShips[id].Main.Ft42.Damage.Count) {
				nextLvldmgft42 = lvlDmgft42;
			} else {
				nextLvldmgft42 = lvlDmgft42 + 1; //Next Level For Current Dmg 42 Cannon
			}

			if (lvlRangeft42 + 1 >= warShips[id].Main.Ft42.Range.Count) {
				nextLvlrangeft42 = lvlRangeft42;
			} else {
				nextLvlrangeft42 = lvlRangeft42 + 1; //Next Level For Current Range 42 Cannon
			}

			if (lvlReloadft42 + 1 >= warShips[id].Main.Ft42.Reload.Count) {
				nextLvlreloadft42 = lvlReloadft42;
			} else {
				nextLvlreloadft42 = lvlReloadft42 + 1; //Next Level For Current Reload 42 Cannon
			}


			// Support levels go into lvl*Falconft8 and lvl*PremiumFalconft14; CurrentDmg later
			// indexes ft14 stats with the latter.
			lvlDmgFalconft8 = playerData.Player.Ships[id].Support.Ft8.Damage.Level;
			lvlRangeFalconft8 = playerData.Player.Ships[id].Support.Ft8.Range.Level;
			lvlReloadFalconft8 = playerData.Player.Ships[id].Support.Ft8.Reload.Level;

			if (lvlDmgFalconft8 + 1 >= warShips[id].Support.Ft8.Damage.Count) {
				nextLvldmgft8 = lvlDmgFalconft8;
			} else {
				nextLvldmgft8 = lvlDmgFalconft8 + 1; //Next Level For Current Dmg Support Falcon Cannon
			}

			if (lvlRangeFalconft8 + 1 >= warShips[id].Support.Ft8.Range.Count) {
				nextLvlrangeft8 = lvlRangeFalconft8;
			} else {
				nextLvlrangeft8 = lvlRangeFalconft8 + 1; //Next Level For Current Range Support Falcon Cannon
			}

			if (lvlReloadFalconft8 + 1 >= warShips[id].Support.Ft8.Reload.Count) {
				nextLvlreloadft8 = lvlReloadFalconft8;
			} else {
				nextLvlreloadft8 = lvlReloadFalconft8 + 1; //Next level For Current Reload Support Falcon Cannon
			}

			lvlDmgPremiumFalconft14 = playerData.Player.Ships[id].Support.Ft14.Damage.Level;
			lvlRangePremiumFalconft14 = playerData.Player.Ships[id].Support.Ft14.Range.Level;
			lvlReloadPremiumFalconft14 = playerData.Player.Ships[id].Support.Ft14.Reload.Level;

			if (lvlDmgPremiumFalconft14 + 1 >= warShips[id].Support.Ft14.Damage.Count) {
				nextLvldmgft14 = lvlDmgPremiumFalconft14;
			} else {
				nextLvldmgft14 = lvlDmgPremiumFalconft14 + 1; //Next Level For Current Dmg Support Falcon Cannon
			}

			if (lvlRangePremiumFalconft14 + 1 >= warShips[id].Support.Ft14.Range.Count) {
				nextLvlrangeft14 = lvlRangePremiumFalconft14;
			} else {
				nextLvlrangeft14 = lvlRangePremiumFalconft14 + 1; //Next Level For Current Range Support Falcon Cannon
			}

			if (lvlReloadPremiumFalconft14 + 1 >= warShips[id].Support.Ft14.Reload.Count) {
				nextLvlreloadft14 = lvlReloadPremiumFalconft14;
			} else {
				nextLvlreloadft14 = lvlReloadPremiumFalconft14 + 1; //Next level For Current Reload Support Falcon Cannon
			}
		}

		/// <summary>
		/// Compares UpCost for the upgrade against the balance of the named currency; any currency
		/// other than silver, gold or point returns false. UpCost returns 0 after logging an
		/// unknown upgrade type, so such a type with a known currency yields true.
		/// </summary>
		public bool CheckEnoughMoneyForUpgrade(string typeOfUpgrade, string typeOfMoney, int id) {
			switch (typeOfMoney) {
				case "silver":
					if (UpCost(typeOfUpgrade, id) <= App.Backend.PlayerData.Player.Money.Silver) {
						return true;
					}
					return false;
				case "gold":
					if (UpCost(typeOfUpgrade, id) <= App.Backend.PlayerData.Player.Money.Gold) {
						return true;
					}
					return false;
				case "point":
					if (UpCost(typeOfUpgrade, id) <= App.Backend.PlayerData.Player.Money.Point) {
						return true;
					}
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Uses shipID from SetShipForUI rather than a parameter, and GetUpgradePrice's lowercase
		/// staff keys such as "hull"; Check is evaluated against the player's current data.
		/// </summary>
		public bool CheckMoneyForUpgrade(string typeOfUpgrade) {
			Price price = GetUpgradePrice(typeOfUpgrade, shipID);
			return price.Check(App.Backend.PlayerData);
		}

		/// <summary>
		/// Same as CheckMoneyForUpgrade but with the instant price, which GetUpgradePrice prorates
		/// while an upgrade runs.
		/// </summary>
		public bool CheckMoneyForSkip(string typeOfUpgrade) {
			var price = GetUpgradePrice(typeOfUpgrade, shipID, true);
			return price.Check(App.Backend.PlayerData);
		}

		[Obsolete]
		public int SkipMoney(int id, string typeOfUpgrade) {
			switch (typeOfUpgrade) {
				case "Hull":
					return (int)((MoneyPrice)App.Backend.Ships[id].Hull.Levels[nextLvlHull].Instant).Value;
				case "Sail":
					return (int)((MoneyPrice)App.Backend.Ships[id].Sail.Levels[nextLvlSail].Instant).Value;
				case "HandWheel":
					return (int)((MoneyPrice)App.Backend.Ships[id].Handweel.Levels[nextLvlHandWheel].Instant).Value;
				default:
					Debug.LogError("Тип апгрейда \"" + typeOfUpgrade + "\" не поддерживается!");
					return int.MaxValue;
			}
		}

		/// <summary>
		/// Entry point for showing a ship; the order of steps matters because later steps read
		/// fields that earlier ones set.
		/// </summary>
		public void SetShipForUI(int id) {
			shipID = id;

			WarshipData shipData = App.Backend.Ships[shipID];

			rank = shipData.Rank;
			category = (int)shipData.Category;
			OriginCountry = (OriginCountry) shipData.NationId;
			premium = shipData.Premium;
			// Price and condition are resolved before the fake check, so fake ships still get
			// price and unlock state.
			CheckShipPriceAndCondition(id);
			IsFake = shipData.Fake;

			// Fake ships stop here: ownership, levels and stats keep values from any earlier call.
			if (IsFake) return;

			playerOwnThisShip = PlayerHaveThisShip(id);

			numberOfSupportGuns = App.Backend.Ships[id].Support.Count;
			// Max levels are table counts, e.g. 5 hull levels gives maxLvlHull 5 while level
			// indexes run 0 to 4.
			maxLvlHull = App.Backend.Ships[id].Hull.Levels.Count;
			maxLvlSail = App.Backend.Ships[id].Sail.Levels.Count;
			maxLvlHandWheel = App.Backend.Ships[id].Handweel.Levels.Count;

			СurrentHullStrenght(id);

			// Must precede SetDmgReloadSpeedHandWheel, which indexes sail and hand wheel tables by
			// currentLvlSail and currentLvlHandWheel and range tables by the lvlRange fields
			// filled here.
			if (playerOwnThisShip)
				SetNextAndCurrentLvlsOfUpgrades(id);

			SetDmgReloadSpeedHandWheel(id);

			// Left, front and back sector counts; the left count is doubled below, e.g. left 12,
			// front 2, back 2 gives 24 + 4 = 28 cannons.
			int countOfCannonsLeft = App.Backend.Ships[shipID].FiringSectors.Left.CannonCount;
			int countOfCannonsRightFront = App.Backend.Ships[shipID].FiringSectors.Front.CannonCount;
			int countOfCannonsRight = App.Backend.Ships[shipID].FiringSectors.Back.CannonCount;
			int countOfCenterCannons = countOfCannonsRightFront + countOfCannonsRight;

			nameOfShip = SetName(id);
			countOfCannons = (countOfCannonsLeft * 2) + countOfCenterCannons;

			// Refreshes the cannon stat fields again after the installed-gun values were chosen.
			CurrentDmg(id);

			// Installed main-gun damage times the left sector count times 10, divided by reload
			// plus the constant 2, then rounded; e.g. damage 10, 12 left cannons, reload 4 gives
			// 10*12*10/6 = 200.
			dmgSummary = Mathf.Round(((dmgOfCurrentCannons * countOfCannonsLeft * 10) / (reloadOfCurrentCannons + 2))); //2s - fake perezarjadka 
		}

		public string SetName(int id) {
			return App.Backend.Ships[id].Name;
		}

		/// <summary>
		/// Filled by SetShipForUI and SetDmgReloadSpeedHandWheel; the Current fields describe the
		/// installed main gun, the CurrentSupport fields the installed support gun.
		/// </summary>
		public float dmgSummary;
		public float dmgOfCurrentCannons;
		public float distanceOfCurrentCannons;
		public float reloadOfCurrentCannons;
		public float distanceOfCurrentSupportCannons;
		public float reloadOfCurrentSupportCannons;

		/// <summary>
		/// Ownership means the player's ship dictionary has an entry for the id; the owned-ship
		/// branches throughout this class rest on this test.
		/// </summary>
		public bool PlayerHaveThisShip(int id) {
			return App.Backend.PlayerData.Player.Ships.ContainsKey(id);
		}

		/// <summary>
		/// Owned ships take speed and turning from their current sail and hand wheel levels and
		/// combat values from the installed guns; other ships show level 0 values with the ft36
		/// gun.
		/// </summary>
		public void SetDmgReloadSpeedHandWheel(int id) {
			if (PlayerHaveThisShip(id)) {
				string NameOfInstalledMainGun = App.Backend.PlayerData.Player.Ships[id].Main.Installed;
				maxSpeed =  (float)Math.Round(App.Backend.Ships[id].Sail[currentLvlSail].MaxSpeed, 2);
				// TurnTime is divided by 1000 and rounded to one decimal, e.g. 12345 becomes 12.3.
				handWheel =  (float)Math.Round((App.Backend.Ships[id].Handweel[currentLvlHandWheel].TurnTime / 1000.0f), 1);

				// Only "ft36" and "ft42" are handled; any other installed name leaves the main-gun
				// fields as they were.
				if (NameOfInstalledMainGun == "ft36") {
					CurrentDmg(id);
					dmgOfCurrentCannons = currentft36Dmg;
					distanceOfCurrentCannons = App.Backend.Ships[id].Main.Ft36.Range[lvlRangeft36].Maximum;
					reloadOfCurrentCannons = currentft36Reload;
				}

				if (NameOfInstalledMainGun == "ft42") {
					CurrentDmg(id);
					dmgOfCurrentCannons = currentft42Dmg;
					distanceOfCurrentCannons = App.Backend.Ships[id].Main.Ft42.Range[lvlRangeft42].Maximum;
					reloadOfCurrentCannons = currentft42Reload;
				}

				string NameOfInstalledSupportGun = App.Backend.PlayerData.Player.Ships[id].Support.Installed;

				// Support range uses the Effective distance while main-gun range uses Maximum.
				if (NameOfInstalledSupportGun == "ft8") {
					CurrentDmg(id);
					distanceOfCurrentSupportCannons = App.Backend.Ships[id].Support.Ft8.Range[lvlRangeFalconft8].Effective;
					reloadOfCurrentSupportCannons = (float)App.Backend.Ships[id].Support.Ft8.Reload[lvlReloadFalconft8].Value;
				}

				if (NameOfInstalledSupportGun == "ft14") {
					CurrentDmg(id);
					distanceOfCurrentSupportCannons = App.Backend.Ships[id].Support.Ft14.Range[lvlRangePremiumFalconft14].Effective;
					reloadOfCurrentSupportCannons = (float)App.Backend.Ships[id].Support.Ft14.Reload[lvlReloadPremiumFalconft14].Value;
				}
			} else {
				// Unowned ships leave the support-gun fields unchanged.
				dmgOfCurrentCannons = (float)App.Backend.Ships[id].Main.Ft36.Damage[0].Value;
				reloadOfCurrentCannons = (float)App.Backend.Ships[id].Main.Ft36.Reload[0].Value;
				distanceOfCurrentCannons = App.Backend.Ships[id].Main.Ft36.Range[0].Maximum;
				maxSpeed =  (float)App.Backend.Ships[id].Sail.Levels[0].MaxSpeed;
				handWheel = (float) Math.Round((App.Backend.Ships[id].Handweel.Levels[0].TurnTime / 1000.0f), 1);
			}
		}

		[Obsolete("Use GetUpgradePrice instead")]
		public int UpCost(string upgradeType, int shipId) {
			int cost = 0;

			switch (upgradeType) {
				case "Hull":
					int playerHullLvl = App.Backend.PlayerData.Player.Ships[shipId].Hull.GetLevel(App.Backend.PlayerData);
					if (playerHullLvl + 1 >= App.Backend.Ships[shipId].Hull.Levels.Count) {
						cost = ((MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[playerHullLvl].Price).Value;
					} else {
						cost = ((MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[playerHullLvl + 1].Price).Value;
					}
					break;

				case "Sail":
					int playerSailLvl = App.Backend.PlayerData.Player.Ships[shipId].Sail.GetLevel(App.Backend.PlayerData);
					if (playerSailLvl + 1 >= App.Backend.Ships[shipId].Sail.Levels.Count) {
						cost = ((MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[playerSailLvl].Price).Value;
					} else {
						cost = ((MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[playerSailLvl + 1].Price).Value;
					}
					break;

				case "HandWheel":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Handweel.Levels[nextLvlHandWheel].Price)).Value;
					break;

				// Unlocking ft42 or ft14 has one flat price, not a per-level one.
				case "ft42":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft42.Price)).Value;
					break;

				case "ft14":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft14.Price)).Value;
					break;

				case "ft36.Dmg":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft36.Damage[nextLvldmgft36].Price)).Value;
					break;

				case "ft36.Range":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft36.Range[nextLvlrangeft36].Price)).Value;
					break;

				case "ft36.Reload":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft36.Reload[nextLvlreloadft36].Price)).Value;
					break;

				case "ft42.Dmg":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft42.Damage[nextLvldmgft42].Price)).Value;
					break;

				case "ft42.Range":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft42.Range[nextLvlrangeft42].Price)).Value;
					break;

				case "ft42.Reload":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Main.Ft42.Reload[nextLvlreloadft42].Price)).Value;
					break;

				case "ft8.Dmg":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft8.Damage[nextLvldmgft8].Price)).Value;
					break;

				case "ft8.Range":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft8.Range[nextLvlrangeft8].Price)).Value;
					break;

				case "ft8.Reload":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft8.Reload[nextLvlreloadft8].Price)).Value;
					break;

				case "ft14.Dmg":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft14.Damage[nextLvldmgft14].Price)).Value;
					break;

				case "ft14.Range":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft14.Range[nextLvlrangeft14].Price)).Value;
					break;

				case "ft14.Reload":
					cost = ((MoneyPrice)(App.Backend.Ships[shipId].Support.Ft14.Reload[nextLvlreloadft14].Price)).Value;
					break;

				default:
					Debug.LogError("Upgrade \"" + upgradeType + "\" is not a valid type!");
					break;
			}

			return cost;
		}

		/// <summary>
		/// Asks the player's hull, sail or hand wheel whether an upgrade is running; unknown types
		/// log an error and report false.
		/// </summary>
		public bool isOnUpgrade(int id, string typeOfUpgrade) {
			switch (typeOfUpgrade) {
				case "Hull":
					return App.Backend.PlayerData.Player.Ships[id].Hull.IsUpgrading(App.Backend.PlayerData);
				case "Sail":
					return App.Backend.PlayerData.Player.Ships[id].Sail.IsUpgrading(App.Backend.PlayerData);
				case "HandWheel":
					return App.Backend.PlayerData.Player.Ships[id].Handweel.IsUpgrading(App.Backend.PlayerData);
				default:
					Debug.LogError("Upgrade \"" + typeOfUpgrade + "\" is not a valid type!");
					return false;
			}
		}

		[Obsolete("Use GetUpgradePrice instead")]
		public string UpMoneyType(string upgradeType, int shipId) {
			string moneyType = "silver";

			switch (upgradeType) {
				case "Hull":
					int playerHullLvl = App.Backend.PlayerData.Player.Ships[shipId].Hull.GetLevel(App.Backend.PlayerData);
					if (playerHullLvl + 1 >= App.Backend.Ships[shipId].Hull.Levels.Count) {
						moneyType = ((MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[playerHullLvl].Price).Kind;
					} else {
						moneyType = ((MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[playerHullLvl + 1].Price).Kind;
					}
					break;
				case "Sail":
					int playerSailLvl = App.Backend.PlayerData.Player.Ships[shipId].Sail.GetLevel(App.Backend.PlayerData);
					if (playerSailLvl + 1 >= App.Backend.Ships[shipId].Sail.Levels.Count) {
						moneyType = ((MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[playerSailLvl].Price).Kind;
					} else {
						moneyType = ((MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[playerSailLvl + 1].Price).Kind;
					}
					break;
				case "HandWheel":
					moneyType = ((MoneyPrice)(App.Backend.Ships[shipId].Handweel.Levels[nextLvlHandWheel].Price)).Kind;
					break;
				case "Ship":
					break;
				default:
					Debug.LogError("Upgrade \"" + upgradeType + "\" is not a valid type!");
					break;
			}

			return moneyType;
		}

		[Space(2f)]
		[Header("Cannons Current Lvl and Dmg")]
		public int currentft42Lvl;
		public int currentft42lvlRange;
		public int currentft42LvlReload;

		public int currentft36Lvl;
		public int currentft36lvlRange;
		public int currentft36LvlReload;

		public float currentft36Dmg;
		public int currentft36Range;
		public float currentft36Reload;
		public float currentft42Dmg;
		public int currentft42Range;
		public float currentft42Reload;
		public float currentft14Dmg;
		public int currentft14Range;
		public float currentft14Reload;

		public int lvlDmgft36;
		public int lvlRangeft36;
		public int lvlReloadft36;

		public int lvlDmgft42;
		public int lvlRangeft42;
		public int lvlReloadft42;

		public int lvlDmgFalconft8;
		public int lvlRangeFalconft8;
		public int lvlReloadFalconft8;

		public int lvlDmgPremiumFalconft14;
		public int lvlRangePremiumFalconft14;
		public int lvlReloadPremiumFalconft14;


		[Header("Cannon upgrades")]
		public int nextLvldmgft36;
		public int nextLvlrangeft36;
		public int nextLvlreloadft36;
		public int nextLvldmgft42;
		public int nextLvlrangeft42;
		public int nextLvlreloadft42;
		public int nextLvldmgft8;
		public int nextLvlrangeft8;
		public int nextLvlreloadft8;
		public int nextLvldmgft14;
		public int nextLvlrangeft14;
		public int nextLvlreloadft14;

		[Header("Staff upgrades")]
		public int nextLvlHull;
		public int nextLvlSail;
		public int nextLvlHandWheel;

		public int currentLvlHull;
		public int currentLvlSail;
		public int currentLvlHandWheel;

		public int maxLvlHull;
		public int maxLvlSail;
		public int maxLvlHandWheel;

		public int nextLvlSailCost;
		public int nextHandWheelCost;

		public bool premium;
		public bool playerOwnThisShip;
		public OriginCountry OriginCountry;

		/// <summary>
		/// Encodes which premium guns are unlocked: 0 none, 1 only ft42, 2 only ft14, 3 both;
		/// unowned ships return 0. Example: main ["ft36","ft42"], support ["ft8"] gives ft42 1,
		/// ft14 0, so 1.
		/// </summary>
		public int CheckPremiumCannonsAviability(int id) {
			int аviability = 0;

			int ft42Premium = 0;
			int ft14Premium = 0;

			if (PlayerHaveThisShip(id)) {
				string[] mainGunAvailable = App.Backend.PlayerData.Player.Ships[id].Main.Available;
				string[] supportGunAvailable = App.Backend.PlayerData.Player.Ships[id].Support.Available;
				foreach (string item in mainGunAvailable) {
					if (item == "ft42") {
						ft42Premium = 1;
					}
				}

				foreach (string item in supportGunAvailable) {
					if (item == "ft14") {
						ft14Premium = 1;
					}
				}
				
				if (ft14Premium == 0 && ft42Premium == 0) {
					аviability = 0;
				} else if (ft14Premium == 1 && ft42Premium == 1) {
					аviability = 3;
				} else if (ft14Premium == 0 && ft42Premium == 1) {
					аviability = 1;
				} else {
					аviability = 2;
				}

			} else {
				return 0;
			}

			return аviability;
		}

		/// <summary>
		/// Fills current damage, range and reload for ft42, ft36 and ft14, rounded to two decimals;
		/// the shipId &gt;= 0 and ownership test selects player levels, otherwise level 0 values.
		/// </summary>
		public void CurrentDmg(int shipId) {
			if (shipId >= 0 && PlayerHaveThisShip(shipId)) {
				// Results 1 and 3 mean ft42 is unlocked; otherwise ft42 is shown at level 0 while
				// ft36 still uses player levels.
				if (CheckPremiumCannonsAviability(shipId) == 1 || CheckPremiumCannonsAviability(shipId) == 3) {
					currentft42Lvl = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft42.Damage.Level;
					currentft42lvlRange = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft42.Range.Level;
					currentft42LvlReload = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft42.Reload.Level;

					currentft36Lvl = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Damage.Level;
					currentft36lvlRange = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Range.Level;
					currentft36LvlReload = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Reload.Level;
				} else {
					currentft42Lvl = 0;
					currentft42lvlRange = 0;
					currentft42LvlReload = 0;

					currentft36Lvl = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Damage.Level;
					currentft36lvlRange = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Range.Level;
					currentft36LvlReload = App.Backend.PlayerData.Player.Ships[shipId].Main.Ft36.Reload.Level;
				}

				currentft42Dmg = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft42.Damage[currentft42Lvl].Value, 2);
				currentft42Range = App.Backend.Ships[shipId].Main.Ft42.Range[currentft42lvlRange].Maximum; 
				currentft42Reload = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft42.Reload[currentft42LvlReload].Value, 2);

				currentft36Dmg = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft36.Damage[currentft36Lvl].Value, 2);
				currentft36Range = App.Backend.Ships[shipId].Main.Ft36.Range[currentft36lvlRange].Maximum;
				currentft36Reload = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft36.Reload[currentft36LvlReload].Value, 2);

				// ft14 stats index by the lvl*PremiumFalconft14 fields, which only
				// SetNextAndCurrentLvlsOfUpgrades writes, so they reflect that method's last run.
				currentft14Dmg = (float)Math.Round(App.Backend.Ships[shipId].Support.Ft14.Damage[lvlDmgPremiumFalconft14].Value, 2);
				currentft14Range = App.Backend.Ships[shipId].Support.Ft14.Range[lvlRangePremiumFalconft14].Maximum;
				currentft14Reload = (float)Math.Round(App.Backend.Ships[shipId].Support.Ft14.Reload[lvlReloadPremiumFalconft14].Value, 2);
			} else {
				currentft42Dmg = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft42.Damage[0].Value, 2);
				currentft42Range = App.Backend.Ships[shipId].Main.Ft42.Range[0].Maximum;
				currentft42Reload = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft42.Reload[0].Value, 2);

				currentft36Dmg = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft36.Damage[0].Value, 2);
				currentft36Range = App.Backend.Ships[shipId].Main.Ft36.Range[0].Maximum;
				currentft36Reload = (float)Math.Round(App.Backend.Ships[shipId].Main.Ft36.Reload[0].Value, 2);

				currentft14Dmg = (float)Math.Round(App.Backend.Ships[shipId].Support.Ft14.Damage[0].Value, 2);
				currentft14Range = App.Backend.Ships[shipId].Support.Ft14.Range[0].Maximum;
				currentft14Reload = (float)Math.Round(App.Backend.Ships[shipId].Support.Ft14.Reload[0].Value, 2);
			}
		}
		[Obsolete]
		public string SkipMoneyType(string type, int ID) {
			var money = "gold";
			switch (type) {
				case "Hull": {
					var level = App.Backend.PlayerData.Player.Ships[ID]
							.Hull.GetLevel(App.Backend.PlayerData);

					if (level + 1 < App.Backend.Ships[ID].Hull.Levels.Count)
						money = (App.Backend.Ships[ID].Hull.Levels[level + 1].Instant as MoneyPrice)?.Kind;
					else
						money = (App.Backend.Ships[ID].Hull.Levels[level].Instant as MoneyPrice)?.Kind;
					break;
				}
				case "Sail": {
					var level = App.Backend.PlayerData.Player.Ships[ID]
							.Sail.GetLevel(App.Backend.PlayerData);

					if (level + 1 < App.Backend.Ships[ID].Sail.Levels.Count)
						money = (App.Backend.Ships[ID].Sail.Levels[level + 1].Instant as MoneyPrice)?.Kind;
					else
						money = (App.Backend.Ships[ID].Sail.Levels[level].Instant as MoneyPrice)?.Kind;
					break;
				}
				case "HandWheel": {
					var level = App.Backend.PlayerData.Player.Ships[ID]
							.Handweel.GetLevel(App.Backend.PlayerData);

					if (level + 1 < App.Backend.Ships[ID].Handweel.Levels.Count)
						money = (App.Backend.Ships[ID].Handweel.Levels[level + 1].Instant as MoneyPrice)?.Kind;
					else
						money = (App.Backend.Ships[ID].Handweel.Levels[level].Instant as MoneyPrice)?.Kind;
					break;
				}
			}

			return money;
		}
		/// <summary>
		/// Price lookup with lowercase staff keys "hull", "sail", "handweel" and the same cannon
		/// keys as UpCost; instant true picks the skip price. Main-gun entries are hard cast while
		/// support entries use as, giving null for non-money prices; unknown types log and return
		/// null.
		/// </summary>
		public MoneyPrice GetUpgradePrice(string upgradeType, int shipId, bool instant = false) {
			MoneyPrice price = null;
			PlayerData player = App.Backend.PlayerData;
			switch (upgradeType) {
				case "hull":
					int playerHullLvl = player.Player.Ships[shipId].Hull.GetLevel(player);
					int nextHullLvl = playerHullLvl < App.Backend.Ships[shipId].Hull.Levels.Count - 1 ? playerHullLvl + 1 : playerHullLvl;
					price = instant ? (MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[nextHullLvl].Instant : (MoneyPrice)App.Backend.Ships[shipId].Hull.Levels[nextHullLvl].Price;
					// While an upgrade runs, either price is scaled by the share of Upgradetime
					// left and rounded up: price 100, Upgradetime 3600, 900 seconds left gives
					// 0.25 and 25; 901 seconds gives 25.03 and 26; time already past goes negative
					// and is clamped to 0.
					if (player.Player.Ships[shipId].Hull.IsUpgrading(player)) {
						int upTime = App.Backend.Ships[shipId].Hull.Levels[nextHullLvl].Upgradetime;
						TimeSpan timeLeft = player.Player.Ships[shipId].Hull.Time.Value - player.Now;

						double percent = timeLeft.TotalSeconds / upTime;
						int priceToPay = (int)Math.Ceiling(price.Value * percent);
						priceToPay = Math.Max(0, priceToPay);
						// A new object is built rather than editing the catalogue's price.
						price = new MoneyPrice { Type = price.Type, Kind = price.Kind, Value = priceToPay };
					}
					break;
				case "sail":
					int playerSailLvl = player.Player.Ships[shipId].Sail.GetLevel(player);
					int nextSailLvl = playerSailLvl < App.Backend.Ships[shipId].Sail.Levels.Count - 1 ? playerSailLvl + 1 : playerSailLvl;
					price = instant ? (MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[nextSailLvl].Instant : (MoneyPrice)App.Backend.Ships[shipId].Sail.Levels[nextSailLvl].Price;
					if (player.Player.Ships[shipId].Sail.IsUpgrading(player)) {
						int upTime = App.Backend.Ships[shipId].Sail.Levels[nextSailLvl].Upgradetime;
						TimeSpan timeLeft = player.Player.Ships[shipId].Sail.Time.Value - player.Now;

						double percent = timeLeft.TotalSeconds / upTime;
						int priceToPay = (int)Math.Ceiling(price.Value * percent);
						priceToPay = Math.Max(0, priceToPay);
						price = new MoneyPrice { Type = price.Type, Kind = price.Kind, Value = priceToPay };
					}
					break;
				case "handweel":
					int playerHandweelLvl = player.Player.Ships[shipId].Handweel.GetLevel(player);
					int nextHandweelLvl = playerHandweelLvl < App.Backend.Ships[shipId].Handweel.Levels.Count - 1 ? playerHandweelLvl + 1 : playerHandweelLvl;
					price = instant ? (MoneyPrice)App.Backend.Ships[shipId].Handweel.Levels[nextHandweelLvl].Instant : (MoneyPrice)App.Backend.Ships[shipId].Handweel.Levels[nextHandweelLvl].Price;
					if (player.Player.Ships[shipId].Handweel.IsUpgrading(player)) {
						int upTime = App.Backend.Ships[shipId].Handweel.Levels[nextHandweelLvl].Upgradetime;
						TimeSpan timeLeft = player.Player.Ships[shipId].Handweel.Time.Value - player.Now;

						double percent = timeLeft.TotalSeconds / upTime;
						int priceToPay = (int)Math.Ceiling(price.Value * percent);
						priceToPay = Math.Max(0, priceToPay);
						price = new MoneyPrice { Type = price.Type, Kind = price.Kind, Value = priceToPay };
					}
					break;
				case "ft42":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft42.Price;
					break;
				case "ft14":
					price = (MoneyPrice)App.Backend.Ships[shipId].Support.Ft14.Price;
					break;
				case "ft36.Dmg":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft36.Damage[nextLvldmgft36].Price;
					break;
				case "ft36.Range":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft36.Range[nextLvlrangeft36].Price;
					break;
				case "ft36.Reload":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft36.Reload[nextLvlreloadft36].Price;
					break;
				case "ft42.Dmg":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft42.Damage[nextLvldmgft42].Price;
					break;
				case "ft42.Range":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft42.Range[nextLvlrangeft42].Price;
					break;
				case "ft42.Reload":
					price = (MoneyPrice)App.Backend.Ships[shipId].Main.Ft42.Reload[nextLvlreloadft42].Price;
					break;
				case "ft8.Dmg":
					price = App.Backend.Ships[shipId].Support.Ft8.Damage[nextLvldmgft8].Price as MoneyPrice;
					break;
				case "ft8.Range":
					price = App.Backend.Ships[shipId].Support.Ft8.Range[nextLvlrangeft8].Price as MoneyPrice;
					break;
				case "ft8.Reload":
					price = App.Backend.Ships[shipId].Support.Ft8.Reload[nextLvlreloadft8].Price as MoneyPrice;
					break;
				case "ft14.Dmg":
					price = App.Backend.Ships[shipId].Support.Ft14.Damage[nextLvldmgft14].Price as MoneyPrice;
					break;
				case "ft14.Range":
					price = App.Backend.Ships[shipId].Support.Ft14.Range[nextLvlrangeft14].Price as MoneyPrice;
					break;

				case "ft14.Reload":
					price = App.Backend.Ships[shipId].Support.Ft14.Reload[nextLvlreloadft14].Price as MoneyPrice;
					break;

				default:
					Debug.LogError("Upgrade \"" + upgradeType + "\" is not a valid type!");
					break;
			}

			return price;
		}
	}
}
