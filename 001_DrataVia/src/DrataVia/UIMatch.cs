/*
 * Drives the in-battle HUD: team counters, one slot per player, the countdown, the player's own
 * kills and damage, and a network icon. OnSpawn collects the slot widgets and binds players to
 * slots as the player-added events arrive. Init resets the counts and maps and subscribes to
 * match, spawn and tick events, and Deinit undoes all of that. Destroy and remove events lower a
 * team count, a later respawn raises it, and StartMatch runs a once-per-second countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Warship.Runtime.IO;

namespace DrataVia
{
    public class UIMatch : BaseUICloseable
    {
        [SerializeField] private Text textTime;
        [SerializeField] private Text textMyTeam;
        [SerializeField] private Text textEnemyTeam;
        [SerializeField] private Text kills;
        [SerializeField] private Text damage;

        [SerializeField] private Transform myTeam;
        [SerializeField] private Transform enemyTeam;
        [SerializeField] private Button menu;
        [SerializeField] private Button stats;
        [SerializeField] private Image networkRate;

        /// <summary>
        /// Slot widgets in hierarchy order; the number of mapped players indexes the next one, so
        /// the number of slots caps how many players a team can show.
        /// </summary>
        private List<UIMatchShip> myShips = new List<UIMatchShip>();
        private List<UIMatchShip> enemyShips = new List<UIMatchShip>();
        private Dictionary<int, UIMatchShip> myShipsDic = new Dictionary<int, UIMatchShip>();
        private Dictionary<int, UIMatchShip> enemyShipsDic = new Dictionary<int, UIMatchShip>();

        private int myCount_;
        private int enemyCount_;

        /// <summary>
        /// The count is the number of living ships shown; the next free slot is indexed by the
        /// number of players already mapped.
        /// </summary>
        private int myCount
        {
            get => myCount_;
            set => myCount_ = value;
        }

        private int enemyCount
        {
            get => enemyCount_;
            set => enemyCount_ = value;
        }

        /// <summary>
        /// MinValue means no end time is stored yet, and only then does StartMatch accept a new
        /// one.
        /// </summary>
        private DateTime end = DateTime.MinValue;

        /// <summary>
        /// Seconds after game start during which a spawn counts as an initial spawn rather than a
        /// respawn.
        /// </summary>
        private const float TIME_FOR_GAME_STARTED = 15f;

        protected override void OnSpawn()
        {
            myTeam.GetComponentsInChildren(myShips);
            enemyTeam.GetComponentsInChildren(enemyShips);
            DeInitShips();
            App.UIManager.Bind(menu, UIEnums.UIMatch_Menu, App.UI.ShowSettingsBattle);
            App.UIManager.Bind(stats, UIEnums.UIMatch_Stats, App.UI.ShowTableBattle);
            App.PlayersHolder.TeammatesAdded += OnTeammatesAdded;
            App.PlayersHolder.EnemiesAdded += OnEnemiesAdded;
        }

        protected override void HandleHardwareBackButton(object sender, FlagEventArgs e)
        {
            // flag marks the back press as handled: if another handler already took it, do
            // nothing; otherwise claim it and open the battle settings.
            if (e.flag) return;

            e.flag = true;
            App.UI.ShowSettingsBattle();
        }

        private void DeInitShips()
        {
            foreach (var ship in myShips)
            {
                ship.Deinit();
            }

            foreach (var ship in enemyShips)
            {
                ship.Deinit();
            }
        }

        private void OnTeammatesAdded(object sender, EventArgsGeneric<Player> e)
        {
            // A null player or entity is logged and dropped, so no slot or count changes.
            if (e.Object1 == null || e.Object1.PlayerEntity == null)
            {
                Debug.LogError(e.Object1 == null ? " PLAYER NULL " : "PLAYER ENTITY NULL");
                return;
            }

            // The slot is initialised before the duplicate check, so a repeated id rebinds its own
            // slot to that player without advancing the count.
            var ship = myShipsDic.ContainsKey(e.Object1.Id) ? myShipsDic[e.Object1.Id] : myShips[myShipsDic.Count];
            ship.Init(e.Object1.Id, e.Object1.Category, false);
            if (myShipsDic.ContainsKey(e.Object1.Id))
            {
                myShipsDic[e.Object1.Id] = ship;
            }
            else
            {
                // Only a new id advances the map size and the count. Example: ids 7 then 9 fill
                // myShips[0] and [1] and show 2, and a repeat of 7 reuses [0] and still shows 2.
                myShipsDic.Add(e.Object1.Id, ship);
                myCount++;
            }

            textMyTeam.text = myCount.ToString();
        }

        private void OnEnemiesAdded(object sender, EventArgsGeneric<Player> e)
        {
            var ship = enemyShipsDic.ContainsKey(e.Object1.Id) ? enemyShipsDic[e.Object1.Id] : enemyShips[enemyShipsDic.Count];
            ship.Init(e.Object1.Id, e.Object1.Category, true);
            if (enemyShipsDic.ContainsKey(e.Object1.Id))
            {
                enemyShipsDic[e.Object1.Id] = ship;
            }
            else
            {
                enemyShipsDic.Add(e.Object1.Id, ship);
                enemyCount++;
            }

            textEnemyTeam.text = enemyCount.ToString();
        }

        public void Init()
        {
            myCount = 0;
            enemyCount = 0;
            myShipsDic.Clear();
            enemyShipsDic.Clear();
            var match = App.Match;
            match.ShipDestroyed += Match_OnShipDestroyed;
            match.ShipRemoved += Match_OnShipDestroyed;
            Ship.ShipSpawned += ShipSpawned;
            match.StatsChanged += Match_OnStatsChanged;
            App.Tickable.SecondTick += OnTick;
            // Starts from zero stats and a blank timer, because UpdateTime clears the text for any
            // negative value.
            SetKillsDamage(0, 0);
            UpdateTime(-1);
        }

        private void ShipSpawned(object sender, EventArgsGeneric<Ship> e)
        {
            // A spawn counts as a respawn only after the game has started with a start time above
            // 1 s and more than 15 s have passed. Example: with a start at 20 s, a spawn at 30 s
            // is ignored and one at 40 s is counted.
            if (App.Match.gameStarted && App.Match.timeWhenGameStarted > 1f)
            {
                if (Time.time - App.Match.timeWhenGameStarted > TIME_FOR_GAME_STARTED)
                {
                    ResurrectedShip(e.Object1);
                }
            }
        }

        public void StartMatch(DateTime endDT)
        {
            // The first end time is kept until Deinit resets it, so later calls count toward that
            // same end.
            if (end == DateTime.MinValue)
                end = endDT;
            // The countdown starts after Boot.WaitTime(1), and only if the panel is still active
            // and enabled by then.
            Boot.WaitTime(1, () =>
            {
                if (isActiveAndEnabled)
                {
                    StartCoroutine(MatchTime(end));
                }
            });
        }

        private void OnTick(object sender, EventArgs e)
        {
            // rate = 1.02 - max(10, ping) / 500, so a ping of 10 or less gives 1. A ping of 300
            // gives 0.42 and shows the icon; 200 gives 0.62 and hides it. The switch happens near
            // a ping of 260.
            const float min = 10f;
            const float max = 500f;
            var rate = 1 - Mathf.Max(min, App.Net.GetPing()) / max + min / max;
            // At or below 0.2 the icon is shown in red.
            if (rate <= 0.5f && rate > 0.2f)
            {
                networkRate.color = Color.red;
                networkRate.gameObject.SetActive(true);
            }
            else if (rate <= 0.2f)
            {
                networkRate.color = Color.red;
                networkRate.gameObject.SetActive(true);
            }
            else if (rate > 0.5f)
            {
                networkRate.gameObject.SetActive(false);
                networkRate.color = Color.white;
            }
        }

        private IEnumerator MatchTime(DateTime endDT)
        {
            // The countdown is measured against UtcNow, so endDT has to be a UTC time.
            var currentDT = DateTime.UtcNow;
            var tmp = new WaitForSeconds(1f);
            while (currentDT < endDT)
            {
                // Whole seconds left, truncated: 90.7 s shows as 90.
                UpdateTime((int) (endDT - currentDT).TotalSeconds);
                yield return tmp;
                currentDT = DateTime.UtcNow;
            }

            // A final update once the end is reached. The remainder is zero or slightly negative:
            // a truncated 0 still shows, and -1 or below clears the text.
            UpdateTime((int) (endDT - currentDT).TotalSeconds);
            yield return null;
        }

        private void UpdateTime(int seconds)
        {
            if (seconds < 0)
            {
                textTime.text = string.Empty;
                return;
            }

            var dt = TimeSpan.FromSeconds(seconds);
            textTime.text = Utils.TimeSpanStr(dt);
        }

        public void SetKillsDamage(int kills, int damage)
        {
            this.kills.text = kills.ToString();
            this.damage.text = damage.ToString();
        }

        private void Match_OnShipDestroyed(Ship ship)
        {
            UIMatchShip destroyedShip = null;
            // The enemy map is checked first; an id in neither map changes nothing.
            if (enemyShipsDic.ContainsKey(ship.PlayerId))
            {
                destroyedShip = enemyShipsDic[ship.PlayerId];
                enemyCount--;
                textEnemyTeam.text = enemyCount.ToString();
            }
            else if (myShipsDic.ContainsKey(ship.PlayerId))
            {
                destroyedShip = myShipsDic[ship.PlayerId];
                myCount--;
                textMyTeam.text = myCount.ToString();
            }

            if (destroyedShip != null)
                destroyedShip.SetDead();
        }

        private void ResurrectedShip(Ship ship)
        {
            if (enemyShipsDic.ContainsKey(ship.PlayerId))
            {
                var deadShip = enemyShipsDic[ship.PlayerId];
                enemyCount++;
                textEnemyTeam.text = enemyCount.ToString();
                deadShip.Init(ship.PlayerId, ship.Category,true);
            }
            else if (myShipsDic.ContainsKey(ship.PlayerId))
            {
                var deadShip = myShipsDic[ship.PlayerId];
                myCount++;
                textMyTeam.text = myCount.ToString();
                deadShip.Init(ship.PlayerId, ship.Category, false);
            }
        }


        private void Match_OnStatsChanged(Ship ship, int damage, int kills)
        {
            // Only the local player's ship updates the shown kills and damage.
            if (ship == null || ship.NotMine) return;
            SetKillsDamage(kills, damage);
        }

        private void SetStatistics(object sender, EventArgs args)
        {
            var s = sender as BattleStatistics;
            SetKillsDamage(s.Kills, s.Damage);
        }

        void OnEnable()
        {
            // Refreshes from the local player's statistics when the panel is re-enabled; any null
            // link in the chain skips the refresh.
            if (App.PlayersHolder?.SelfPlayer?.PlayerEntity?.Statistics != null)
            {
                var stats= App.PlayersHolder.SelfPlayer.PlayerEntity.Statistics;
                SetKillsDamage(stats.Kills, stats.Damage);
            }
        }

        public void Deinit()
        {
            // Mirrors Init: counts and maps reset, its subscriptions removed and the countdown
            // stopped. The end time is cleared so the next StartMatch can take a new one.
            myCount = 0;
            enemyCount = 0;
            myShipsDic.Clear();
            enemyShipsDic.Clear();

            App.Match.ShipDestroyed -= Match_OnShipDestroyed;
            App.Match.ShipRemoved -= Match_OnShipDestroyed;
            App.Match.StatsChanged -= Match_OnStatsChanged;
            App.Tickable.SecondTick -= OnTick;
            Ship.ShipSpawned -= ShipSpawned;
            end = DateTime.MinValue;
            DeInitShips();
            StopAllCoroutines();
        }
    }
}
