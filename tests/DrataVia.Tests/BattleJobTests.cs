using System;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// A battle as a user plays it: from the menu's battle button that the host's start shows a returning player, in
    /// the battle map the host's registry holds, against the battle plug-in's stand-in and its bots.
    /// </summary>
    [Collection("Engine")]
    public class BattleJobTests : HostedTest
    {
        public BattleJobTests()
        {
            TestGame.StartMenu(Server);
        }

        /// <summary>The battle button, then frames until the player's own ship sails in the battle map.</summary>
        private static Ship EnterBattle()
        {
            TestGame.Press(UIEnums.UIMainHeader_StartBattle);
            return SelfShipSailing();
        }

        /// <summary>
        /// Frames until the player's own ship sails in the battle map: the room gathers for 7 s of game time and its picker
        /// offers the ships for 16 more.
        /// </summary>
        private static Ship SelfShipSailing()
        {
            TestGame.Pump(() => App.IsMapBattle && App.PlayersHolder?.SelfShip != null, "no battle", 40);
            return App.PlayersHolder.SelfShip;
        }

        /// <summary>The speed control of the control scheme shown, as a user slides it.</summary>
        private static UnityEngine.UI.Slider SpeedControl() =>
            (UnityEngine.UI.Slider)Host.Get(((Transform)Host.Get(App.UI.Battle, "_currentControl")).GetComponent<MoveHelper>(), "_slider");

        [Fact]
        public void TheSpeedControlSailsTheShipForwardPastItsSailsTopSpeedInTheBeamWindAndTheStickTurnsIt()
        {
            var ship = EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            var start = ship.transform.position;
            // The battle's first wind blows from the left or the right.
            Assert.Equal(1, Mathf.Abs(App.Match.windDirection.x), 3);
            Assert.Equal(0, App.Match.windDirection.z, 3);

            SpeedControl().value = 3;
            TestGame.Pump(() => ship.GetComponent<Rigidbody>().velocity.magnitude > ship.Dummy.Sail.MaxSpeed * 1.5f, "the wind did not drive the ship");
            TestGame.Pump(() => Vector3.Distance(ship.transform.position, start) > 10, "the ship stayed");
            Assert.True(Vector3.Dot(ship.transform.position - start, ship.transform.forward) > 0);

            // The stick of the scheme shown (hybrid, the first launch's), pressed and dragged to port: the bow swings left.
            var stick = ((Transform)Host.Get(App.UI.Battle, "_currentControl")).GetComponentInChildren<UIStick>();
            var heading = ship.transform.forward;
            stick.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(200, 100) });
            stick.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(50, 100) });
            TestGame.Pump(() => Vector3.SignedAngle(heading, ship.transform.forward, Vector3.up) < -10, "the ship did not turn");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>The on-screen fire button, pressed for one frame.</summary>
        private static void Fire()
        {
            CnControls.CnInputManager.ButtonsDown.Add("Fire");
            Host.Frame();
            CnControls.CnInputManager.ButtonsDown.Clear();
        }

        /// <summary>
        /// An enemy that will be straight out of the ship's right side, in its guns' range, when a ball fired now gets
        /// there: the player leads the shot.
        /// </summary>
        private static Ship EnemyAbeam(Ship ship) => App.PlayersHolder.AllShips.FirstOrDefault(e =>
        {
            if (!e.IsEnemyToSelf || e.Dead || e.GetComponent<Rigidbody>().velocity.magnitude < 5) return false;
            var distance = Vector3.Distance(ship.transform.position, e.transform.position);
            var ahead = ship.transform.InverseTransformPoint(e.transform.position + e.GetComponent<Rigidbody>().velocity * (distance / App.Backend.GetBallSpeed(CannonballType.Normal)));
            return Mathf.Abs(ahead.z) < 6 && ahead.x > 0 && ahead.x < 150;
        });

        /// <summary>The player keeps the camera turned to the right side, which picks the right broadside.</summary>
        private static bool AimRight(Ship ship)
        {
            CnControls.CnInputManager.Axes["CamX"] = ship.Weapon.Sector == Broadside.Right ? 0 : 4;
            return ship.Weapon.Sector == Broadside.Right;
        }

        [Fact]
        public void AHitOnASunkShipChangesNothingInTheGamesWorld()
        {
            var ship = EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            var actions = App.Match.Battle.Actions;
            var me = (byte)ship.Player.Id;
            var target = (byte)App.PlayersHolder.AllShips.First(e => e.IsEnemyToSelf).Player.Id;
            var enemy = actions.World.GetPlayer(target);
            enemy.IsAlive = false;
            var health = enemy.Ship.Hull.GetHealth(actions.World.Now);

            Assert.True(actions.Shoot(me, Broadside.Left, CannonballType.Normal));
            actions.Hit(me, target, PartType.Hull, 50, CannonballType.Normal);

            Assert.Equal(0, actions.World.GetPlayer(me).Statistics.Damage);
            Assert.Equal(health, enemy.Ship.Hull.GetHealth(actions.World.Now));
        }

        [Fact]
        public void APlayerWhoWaitsAtTheSpawnIsSailedAtAndSunkByTheBotsThenSpectates()
        {
            Ship ship = null;
            var spawn = Vector3.zero;
            System.Diagnostics.Stopwatch clock = null;
            // The bots sail after the teammates too: they sank the waiting player 35 to 120 s after the start, or never came
            // before the match's time (300 s) ran out; then the next battle is played.
            InBattles(() =>
            {
                ship = EnterBattle();
                // The ship's lifetime counts from the match's start, stamped before Started is.
                clock = System.Diagnostics.Stopwatch.StartNew();
                TestGame.Pump(() => App.Match.Started, "the match did not start");
                spawn = ship.transform.position;
                // The rows start out of the guns' range of each other: the bots sail in to fight.
                Assert.DoesNotContain(App.PlayersHolder.AllShips, e => e.IsEnemyToSelf && Vector3.Distance(e.transform.position, spawn) < e.Dummy.Main.MaxRange);
                return () => App.UI.State == UIRoot.UIState.Death;
            }, "the bots did not sink the player", 330);
            Assert.True(Vector3.Distance(ship.transform.position, spawn) < 5, "the player did not wait");
            Assert.True(ship.Dead && App.Match.PlayerIsDead);
            // The finish's analytics tell how long the ship sailed, on the clock.
            var finish = AppMetrica.Instance.ReportedEvents.Last(e => e.Name == "player_battle_finish").Parameters;
            Assert.InRange((int)finish["ship_lifetime"], 1, (int)clock.Elapsed.TotalSeconds + 1);
            Assert.Equal(finish["ship_lifetime"], finish["duration"]);
            TestGame.Press(UIEnums.UIDeath_ShowSpectator);
            Assert.Equal(UIRoot.UIState.Spectator, App.UI.State);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void SailsTornByTheBotsBallsAreMendedByTheSailsRepairASailclothSpent()
        {
            // A veteran (more than six battles) sunk before its sails are mended sails again, and the bots tear them again (a
            // broadside from ahead meets the hull first, and one broadside may tear the sails and sink the ship, whose world
            // takes the sinking a frame before the ship shows it and refuses the repair).
            App.Backend.PlayerData.Update("statistics/battles", 7);
            Warship.Runtime.State.Resources.Consumables consumables = null;
            int sailcloth = 0, torn = 0;
            InBattles(() =>
            {
                EnterBattle();
                TestGame.Pump(() => App.Match.Started, "the match did not start");
                consumables = App.PlayersHolder.SelfPlayer.ActorEntity.Consumables;
                Ship ship = null;
                return () =>
                {
                    // The ship tapped for, until it sinks; then the ship sailing again, once its sails are torn.
                    if (ship != null && !ship.Dead) return ship.SailsHealth > torn;
                    var self = App.PlayersHolder.SelfShip;
                    if (self.Dead || App.UI.State != UIRoot.UIState.Battle || self.SailsHealth >= self.SailsHealthMax) return false;
                    (ship, sailcloth, torn) = (self, consumables.Sailcloth, self.SailsHealth);
                    Assert.True(App.UI.Battle.RepairSails.Button.gameObject.activeInHierarchy);
                    App.UI.Battle.RepairSails.Button.OnPointerClick(null);
                    return false;
                };
            }, "the sails were not torn and mended", 240);
            Assert.Equal(sailcloth - 1, consumables.Sailcloth);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheStatsTableOpensAndClosesAndLeavingByThePauseButtonRecordsTheBattleAndShowsTheMenu()
        {
            EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            TestGame.Press(UIEnums.UIMatch_Stats);
            Assert.True(App.UI.TableBattle.gameObject.activeSelf && App.UI.Table.gameObject.activeSelf);
            TestGame.Press(UIEnums.UITableBattle_close);
            Assert.False(App.UI.TableBattle.gameObject.activeSelf || App.UI.Table.gameObject.activeSelf);
            Assert.Equal(UIRoot.UIState.Battle, App.UI.State);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TestGame.Pump(() => clock.Elapsed.TotalSeconds > 2, "");

            TestGame.Press(UIEnums.UIMatch_Menu);
            TestGame.Press(UIEnums.UISettingsBattle_leave);
            // Recorded as lost at once, before the server's answer applies it.
            Assert.False(App.Backend.PlayerData.Read<System.Collections.Generic.List<Warship.Runtime.IO.BattleStoreResult>>("battleResults").Single().Stats.Win);
            TestGame.Pump(() => App.UI.State == UIRoot.UIState.Main && App.IsMapMenu, "the menu did not show");
            var finish = AppMetrica.Instance.ReportedEvents.Last(e => e.Name == "player_battle_finish").Parameters;
            Assert.Equal("Leave", finish["finish_reason"]);
            // The time in the battle, from its start.
            Assert.InRange((int)finish["duration"], 1, 10);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AVeteranWhoseShipSinksSailsAgainInTheShipPicked()
        {
            // More than six battles: the room lets a sunk player sail again.
            App.Backend.PlayerData.Update("statistics/battles", 7);
            InBattles(() =>
            {
                var ship = SailInTheSteeringScheme();
                var picker = false;
                // The wheel closes in on the enemies until the bots sink the player; the picker shows, then the ship sails.
                return () =>
                {
                    if (!ship.Dead) CloseIn(ship, 60);
                    picker |= App.UI.State == UIRoot.UIState.ChooseShipInBattle;
                    return picker && App.PlayersHolder.SelfShip != ship && App.UI.State == UIRoot.UIState.Battle;
                };
            }, "the player was not sunk, shown the ship picker and sailing again", 150);
            Assert.False(App.PlayersHolder.SelfShip.Dead);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void ASunkPlayerWhoHitAnEnemyGoesFromTheResultsThroughTheDoubledRewardBackToTheMenu()
        {
            InBattles(() =>
            {
                // A point short of the first level (100), in each battle: one that the teammates won first made a level.
                App.Backend.PlayerData.Update("experience", 99);
                var ship = SailInTheSteeringScheme();
                bool fired = false, hit = false;
                // Broadsides at an enemy held abeam until one hits (a second shot while reloading refused); then the player
                // closes in on them until the bots sink it.
                return () =>
                {
                    if (!fired)
                    {
                        Engage(ship);
                        if (ship.Weapon.State != WeaponState.Loading || !BallsOf(ship).Any(b => TypeOf(b) == CannonballType.Normal)) return false;
                        Fire();
                        Assert.Equal(WeaponState.Loading, ship.Weapon.State);
                        fired = true;
                        return false;
                    }
                    if (!hit)
                    {
                        Engage(ship);
                        hit = ship.Damage > 0;
                        if (hit) SpeedControl().value = 3;
                        return false;
                    }
                    if (!ship.Dead) CloseIn(ship, 60);
                    return App.UI.State == UIRoot.UIState.Death;
                };
            }, "the player did not fire, hit an enemy and sink", 190);
            var silver = App.Backend.PlayerData.Player.Money.Silver;

            TestGame.Press(UIEnums.UIDeath_ShowReward);
            Assert.Equal(UIRoot.UIState.TableReward, App.UI.State);
            Assert.Equal(BattleResult.Defeat, App.Match.Result);
            // The results count the kills the battle's server named the player for, as the game's world counted them on the
            // same hits.
            Assert.Equal(App.Match.ShipKills, App.Match.Kills);
            TestGame.Press(UIEnums.UITableReward_next);
            Assert.Equal(UIRoot.UIState.AdditionalReward, App.UI.State);
            // A new player watches an ad as the extra reward opens; its free button then doubles the reward.
            var doubled = (UnityEngine.UI.Button[])Host.Get(App.UI.AdditionalReward, "freeButtons");
            TestGame.Pump(() => doubled[1].gameObject.activeInHierarchy, "the doubled reward was not offered");
            var earned = BackendEx.CalcRewards(App.Match.Damage, App.Match.Kills).money.Silver;
            doubled[1].OnPointerClick(null);
            TestGame.Pump(() => App.Backend.PlayerData.Player.Money.Silver > silver, "the doubled reward was not paid");

            ((UnityEngine.UI.Text)Host.Get(App.UI.AdditionalReward, "next")).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            Assert.Equal(UIRoot.UIState.Reward, App.UI.State);
            Assert.Equal(App.Match.ShipKills.ToString(), ((UnityEngine.UI.Text)Host.Get(App.UI.Reward, "kills")).text);
            TestGame.Press(UIEnums.UIReward_collectNormal);
            TestGame.Pump(() => App.UI.State == UIRoot.UIState.Main && App.IsMapMenu, "the menu did not show");
            // Twice the silver the screens show (which round the half the server drops).
            Assert.InRange(App.Backend.PlayerData.Player.Money.Silver - silver, 2 * earned - 1, 2 * earned);
            // The battle's experience made a level (the first, or more with the kills), whose window the menu shows.
            Assert.True(App.Backend.PlayerLevel >= 1);
            Assert.True(App.UI.NewLevel.gameObject.activeInHierarchy, "no level-up window");
            // The battle's result, stored by the battle's server, was applied once.
            Assert.Empty(App.Backend.PlayerData.Read<System.Collections.Generic.List<Warship.Runtime.IO.BattleStoreResult>>("battleResults"));
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void TheShipPickedInThePickerIsTheOneThatSails()
        {
            // A second ship, its parts bought for gold; the player stays on the first.
            var parts = MenuJobsShipsTests.OpenParts(1);
            MenuJobsShipsTests.Click(parts, "buySpareParts");
            MenuJobsShipsTests.Click(parts, "buyAdditionalPartsSoft");
            TestGame.Pump(() => App.Backend.HasShip(1), "the ship's parts did not give the ship");
            TestGame.Press(UIEnums.UIPopUpBuyShipSuccess_OkButton);
            Assert.Equal(0, App.Backend.PlayerData.Player.CurrentShip);

            TestGame.Press(UIEnums.UIMainHeader_StartBattle);
            TestGame.Pump(() => App.UI.State == UIRoot.UIState.ChooseShipInBattle, "the ship picker did not show");
            // The picker offers both ships; the second is tapped.
            var items = App.UI.UIChooseShip.GetComponentsInChildren<UIChooseShipItem>();
            Assert.Equal(new[] { 0, 1 }, items.Select(i => i.ShipIndex).OrderBy(i => i));
            ((UnityEngine.UI.Button)Host.Get(items.Single(i => i.ShipIndex == 1), "thisShipFrame")).OnPointerClick(null);
            SelfShipSailing();
            Assert.Equal(1, App.PlayersHolder.SelfShip.Dummy.Id);
            Assert.Equal("Brig", App.PlayersHolder.SelfShip.ShipName);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AnUpgradedHullSailsWithItsUpgradedHealth()
        {
            // The hull upgraded in the workshop and the upgrade finished for gold.
            MenuJobsWorkshopTests.OpenWorkshop();
            MenuJobsWorkshopTests.PressUntil(UIEnums.UIWorkshop_StartUpgradeButton, 0, () => App.Backend.PlayerData.Player.Money.Silver == 400);
            MenuJobsWorkshopTests.PressUntil(UIEnums.UIWorkshop_SkipUpgradeButton, 0, () => App.Backend.PlayerData.Player.Money.Gold == 18);
            TestGame.Press(UIEnums.UIWorkshop_backbutton);

            // The battle's server builds the ship from the player's document: the hull's second level, 1200.
            var ship = EnterBattle();
            Assert.Equal(1200, ship.HullsHealthMax);
            Assert.Equal(1200, ship.HullHealth);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>The wheel of the steering scheme, dragged by a finger from its middle sideways by dx and held.</summary>
        private static void DragTheWheel(float dx)
        {
            var wheel = (UIDraggHandler)Host.Get(App.UI.Battle, "_draggHandler");
            Assert.True(wheel.gameObject.activeInHierarchy, "the wheel is not shown");
            var touch = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(500, 100) };
            wheel.OnPointerDown(touch);
            wheel.OnBeginDrag(touch);
            wheel.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = touch.position + new Vector2(dx, 0), delta = new Vector2(dx, 0) });
        }

        /// <summary>The steering scheme chosen in the menu's settings, then the battle, sailing at full speed once it starts.</summary>
        internal static Ship SailInTheSteeringScheme()
        {
            TestGame.Press(UIEnums.UIMainMenu_Settings);
            TestGame.Press(UIEnums.UISettingsMenu_btnSelSteering, 1);
            TestGame.Press(UIEnums.UISettingsMenu_btnClose);
            var ship = EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            SpeedControl().value = 3;
            return ship;
        }

        [Fact]
        public void TheWheelOfTheSteeringSchemeTurnsTheShip()
        {
            var ship = SailInTheSteeringScheme();
            TestGame.Pump(() => ship.GetComponent<Rigidbody>().velocity.magnitude > 3, "the ship did not sail");
            var heading = ship.transform.forward;

            // To starboard: the bow swings to the right.
            DragTheWheel(150);
            TestGame.Pump(() => Vector3.SignedAngle(heading, ship.transform.forward, Vector3.up) > 10, "the ship did not turn");
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>
        /// The wheel held on a course that closes in on the nearest enemy with it off the starboard bow, to abeam; or,
        /// intercepting, heading for where the enemy will be (a bot sails faster than a ship closing at an angle).
        /// </summary>
        private static void CloseIn(Ship ship, float range, bool intercept = false)
        {
            var enemy = App.PlayersHolder.AllShips.Where(e => e.IsEnemyToSelf && !e.Dead).OrderBy(e => Vector3.Distance(e.transform.position, ship.transform.position)).First();
            var distance = Vector3.Distance(enemy.transform.position, ship.transform.position);
            var local = ship.transform.InverseTransformPoint(enemy.transform.position + (intercept ? enemy.GetComponent<Rigidbody>().velocity * Mathf.Min(distance / 15, 6) : Vector3.zero));
            var bearing = Vector3.SignedAngle(Vector3.forward, new Vector3(local.x, 0, local.z), Vector3.up);
            DragTheWheel(Mathf.Clamp((bearing - Mathf.Lerp(90, intercept ? 0 : 45, (local.magnitude - range) / 40)) / 20, -1, 1) * 300);
        }

        /// <summary>The ammo button opens the ammo panel, whose slot, once shown, is pressed.</summary>
        internal static void PickAmmo(string slot)
        {
            var panel = Host.Get(App.UI.Battle, "_ammoPanel");
            ((UnityEngine.UI.Button)Host.Get(panel, "_activeSlotButton")).OnPointerClick(null);
            var button = (UnityEngine.UI.Button)Host.Get(Host.Get(panel, slot), "_button");
            TestGame.Pump(() => (bool)Host.Get(panel, "_panelShown"), "the ammo panel did not open");
            button.OnPointerClick(null);
            Host.Frame();
        }

        /// <summary>The balls in flight that the ship fired.</summary>
        private static System.Collections.Generic.IEnumerable<Ball> BallsOf(Ship ship) =>
            UnityEngine.Object.FindObjectsOfType<Ball>().Where(b => (Ship)Host.Get(b, "ship") == ship);

        private static CannonballType TypeOf(Ball ball) => (CannonballType)Host.Get(ball, "type");

        [Fact]
        public void BombsPickedFromTheAmmoPanelAreFiredAndSpent()
        {
            var ship = EnterBattle();
            TestGame.Pump(() => App.Match.Started, "the match did not start");
            var bombs = App.PlayersHolder.SelfPlayer.ActorEntity.Ammo.Bomb;
            Assert.True(bombs > 0);

            PickAmmo("_bombSlot");
            var shown = (UnityEngine.UI.Text)Host.Get(Host.Get(App.UI.Battle, "_ammoPanel"), "_activeSlotText");
            Assert.Equal(bombs.ToString(), shown.text);
            // The guns reload with the bombs, then a broadside.
            TestGame.Pump(() => AimRight(ship) && ship.Weapon.State == WeaponState.Ready && ship.Weapon.CurrentSector.IsTotallyReady(), "the guns did not load");
            Fire();
            TestGame.Pump(() => BallsOf(ship).Any(), "the broadside was not fired");
            Assert.All(BallsOf(ship), ball => Assert.Equal(CannonballType.Bomb, TypeOf(ball)));
            // A bomb for each ball: the count the button shows goes down.
            Assert.True(App.PlayersHolder.SelfPlayer.ActorEntity.Ammo.Bomb < bombs);
            Assert.NotEqual(bombs.ToString(), shown.text);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>The nearest enemy within the range, straight out of the ship's right side.</summary>
        private static bool AbeamWithin(Ship ship, float range) => App.PlayersHolder.AllShips.Any(e =>
        {
            var local = ship.transform.InverseTransformPoint(e.transform.position);
            return e.IsEnemyToSelf && !e.Dead && local.magnitude < range && local.x > 0 && Mathf.Abs(local.z) < 12;
        });

        /// <summary>
        /// The teams start out of each other's gun range: the wheel holds the nearest enemy abeam once it closes in, and a
        /// broadside goes at an enemy abeam when the side's guns are loaded.
        /// </summary>
        internal static void Engage(Ship ship)
        {
            if (ship.Dead) return;
            CloseIn(ship, 140);
            if (AimRight(ship) && ship.Weapon.State == WeaponState.Ready && ship.Weapon.CurrentSector.IsTotallyReady() && (EnemyAbeam(ship) != null || AbeamWithin(ship, 180))) Fire();
        }

        [Fact]
        public void ChainShotPickedFromTheAmmoPanelTearsTheSailsOfAnEnemyAbeam()
        {
            // A veteran (more than six battles) sunk by the bots before its chain shot meets the sails sails again.
            App.Backend.PlayerData.Update("statistics/battles", 7);
            Ship ship = null, torn = null;
            InBattles(() =>
            {
                SailInTheSteeringScheme();
                return () =>
                {
                    var self = App.PlayersHolder.SelfShip;
                    if (self.Dead || App.UI.State != UIRoot.UIState.Battle) return false;
                    if (self != ship)
                    {
                        (ship, SpeedControl().value) = (self, 3);
                        PickAmmo("_chainSlot");
                    }
                    // Chain shot flies over the hull: fired at an enemy abeam, it meets its sails and tears them.
                    Engage(ship);
                    torn = BallsOf(ship).Where(b => TypeOf(b) == CannonballType.Chain)
                        .SelectMany(b => (System.Collections.Generic.List<Ship>)Host.Get(b, "shipSailsHits")).FirstOrDefault(e => e.IsEnemyToSelf);
                    return torn != null;
                };
            }, "the chain shot did not meet the sails", 120);
            // The teammates' balls tear sails too: the tear is the player's once the server counts the player more damage
            // (the match screen's) than its support balls made (the shown tally, which the server's never passes: it refuses
            // some support shots that the tally counts, so the chain shot's broadsides go on).
            var damage = (UnityEngine.UI.Text)Host.Get(App.UI.Match, "damage");
            TestGame.Pump(() =>
            {
                Engage(ship);
                return torn.SailsHealth < torn.SailsHealthMax && int.Parse(damage.text) > App.Match.ShipDamageByCannonballType[CannonballType.Support];
            }, "the chain shot did not tear the sails", 40);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        /// <summary>
        /// Battles, each entered by the battle given, which returns the frame's step, until the step says the job is done.
        /// The teammates may sink every enemy first, or the match's time run out: then the battle's results lead back to
        /// the menu, and the next battle is played, three at most.
        /// </summary>
        private static void InBattles(Func<Func<bool>> battle, string what, double seconds)
        {
            for (var played = 1; ; played++)
            {
                var step = battle();
                var over = false;
                TestGame.Pump(() =>
                {
                    if (App.Match.Finished || !App.PlayersHolder.AllShips.Any(e => e.IsEnemyToSelf && !e.Dead)) return over = App.Match.Finished;
                    return step();
                }, what, seconds);
                if (!over) return;
                Assert.True(played < 3, "three battles ended before the job was done");
                TestGame.Pump(() => App.UI.State == UIRoot.UIState.TableReward, "the results did not show");
                TestGame.Press(UIEnums.UITableReward_next);
                ((UnityEngine.UI.Text)Host.Get(App.UI.AdditionalReward, "next")).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
                TestGame.Press(UIEnums.UIReward_collectNormal);
                TestGame.Pump(() => App.UI.State == UIRoot.UIState.Main && App.IsMapMenu, "the menu did not show");
            }
        }

        [Fact]
        public void TheSupportGunsOfAShipSailingAgainHitAnEnemyCloseAboard()
        {
            // More than six battles: a sunk player sails again.
            App.Backend.PlayerData.Update("statistics/battles", 7);
            InBattles(() =>
            {
                var first = SailInTheSteeringScheme();
                var flown = false;
                return () =>
                {
                    var ship = App.PlayersHolder.SelfShip;
                    if (ship.Dead || App.UI.State != UIRoot.UIState.Battle) return false;
                    // The first life closes in on the enemies until the bots sink it.
                    if (ship == first)
                    {
                        CloseIn(ship, 60);
                        return false;
                    }
                    // On its next lives, the small guns fire on their own, with nothing pressed, and hit an enemy the wheel
                    // intercepts.
                    SpeedControl().value = 3;
                    CloseIn(ship, ship.Dummy.Support.MaxRange - 20, true);
                    // A ball flies from its muzzle (its start on the water's plane, xz0) toward the enemy.
                    flown |= BallsOf(ship).Any(b => TypeOf(b) == CannonballType.Support
                        && Vector2.Distance(b.transform.position.GetXZ(), (Vector2)Host.Get(b, "xz0")) > 5);
                    return flown && App.Match.ShipDamageByCannonballType[CannonballType.Support] > 0;
                };
            }, "no support ball flew and hit an enemy", 270);
            Assert.True(Host.Failed == null, Host.Failed);
        }

        [Fact]
        public void AShipSailingOutOfTheMapSeesItsEdgeAndTurnsBack()
        {
            var ship = SailInTheSteeringScheme();
            var edge = UnityEngine.Object.FindObjectsOfType<MapEdgeView>().First().GetComponent<Renderer>().sharedMaterial;

            // To port until the bow points west, away from the enemies, then the wheel let go.
            DragTheWheel(-150);
            TestGame.Pump(() => ship.transform.forward.x < -0.97f, "the ship did not turn west");
            ((UIDraggHandler)Host.Get(App.UI.Battle, "_draggHandler")).OnPointerUp(null);
            Assert.Equal(0, edge.GetColor(Constants.Shader_Color).a);
            TestGame.Pump(() => edge.GetColor(Constants.Shader_Color).a > 0.5f, "the map's edge did not show");
            // Past the edge, the ship turns back in on its own.
            TestGame.Pump(() => ship.transform.position.x < -App.MapBattle.MapHalfSize.x, "the ship did not reach the edge");
            TestGame.Pump(() => ship.transform.forward.x > 0.5f, "the ship did not turn back");
            Assert.True(Host.Failed == null, Host.Failed);
        }
    }
}
