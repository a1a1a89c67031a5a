/*
 * Upgrades for weapon characteristics and ship parts. Each method reads the player's level state,
 * then reads the next level's data from static data and pays its price. Only after that does it
 * change the state in memory and write it back to the same path. The returned result joins the
 * payment and the write.
 */
using System.Security.Cryptography;
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Results;
using UnityEngine;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;
using Warship.Models.Wrapper;

namespace Warship.Models.Handlers
{
	class ShipsHandlers
	{
		/// <summary>
		/// chanceResult decides success and comes from the caller. By the time it is false the
		/// price has already been paid, the state is not written, and "You lose" is returned.
		/// </summary>
		public ITransactionResult UpgradeWeapon(IPlayerData player, int shipId, string weaponType, string weaponKalibr, string weaponChar, bool chanceResult)
		{
			var charPath = $"ships/{shipId}/{weaponType}/{weaponKalibr}/{weaponChar}";
			var state = player.Read<LevelState>(charPath);
			if (state == null)
			{
				return new TransactionResult(false, "Cant find state " + charPath);
			}

			var level = state.Level + 1;
			// The upgrade data sits at the characteristic path followed by the next level number,
			// so a state at level 2 reads entry 3.
			var upgrade = player.StaticData.Read<WeaponCharData>($"ships/{shipId}/{weaponType}/{weaponKalibr}/{weaponChar}/{level}");

			if (upgrade == null)
			{
				return new TransactionResult(false, "No next level");
			}

			var payResult = (TransactionResult)upgrade.Price.Pay(player);

			if (!payResult.Success)
			{
				return new TransactionResult(false, "Cant Pay the Price!");
			}

			if (!chanceResult)
			{
				return new TransactionResult(false, "You lose");
			}
			else
			{
				state.Upgrade(player, null);
			}

			var updateResult = (TransactionResult)player.Update($"{charPath}", state);
			return payResult + updateResult;
		}

		public ITransactionResult UpgradePart(IPlayerData player, int shipId, string partName)
		{
			var path = $"ships/{shipId}/{partName}";
			var level = player.Read<PartLevelState>(path);
			if (level == null)
			{
				return new TransactionResult(false, $"Cant find ship {shipId} {partName}");
			}

			// While an upgrade is running, the data for the current Level is used and paying
			// speeds the upgrade up. Otherwise the data for Level + 1 starts a normal upgrade. For
			// example, an idle part at level 2 reads levels/3, and an upgrading one reads
			// levels/2.
			var instant = level.IsUpgrading(player);
			var nextLevel = instant ? level.Level : level.Level + 1;



			var nextLevelData = player.StaticData.Read<PartLevelData>($"ships/{shipId}/{partName}/levels/{nextLevel}");
			if (nextLevelData == null)
			{
				return new TransactionResult(false, "No next level");
			}

			var payResult = (TransactionResult)MakePay(player, instant, level, nextLevelData);

			if (!payResult.Success)
			{
				return payResult;
			}

			var updateResult = (TransactionResult)player.Update($"{path}", level);
			return payResult + updateResult;
		}

		/// <summary>
		/// Pays and then changes the state in memory: Speedup for instant, Upgrade otherwise. The
		/// caller writes the state. On a failed payment the state is untouched and a new failure
		/// result replaces the payment result.
		/// </summary>
		private static ITransactionResult MakePay(IPlayerData player, bool instant, PartLevelState level, PartLevelData nextLevelData)
		{
			ITransactionResult payResult;
			if (instant)
			{
				// The instant price is wrapped so that GetRatio scales it against nextLevelData.
				payResult = new RatioPriceWrapper(nextLevelData.Instant).Pay(player, level.GetRatio(player, nextLevelData));
				if (!payResult.Success)
				{
					return new TransactionResult(false, "Instant Pay result Success is false");
				}
				level.Speedup(player, nextLevelData);
			}
			else
			{
				payResult = nextLevelData.Price.Pay(player);
				if (!payResult.Success)
				{
					return new TransactionResult(false, "Pay result Success is false");
				}
				level.Upgrade(player, nextLevelData);
			}

			return payResult;
		}

	}

}
