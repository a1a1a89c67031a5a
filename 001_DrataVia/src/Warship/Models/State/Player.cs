/*
 * Defines the stored state of one player: identity, experience, currencies and consumables,
 * chests, award and sales counters, owned ships, statistics, battle results, quests, achievements,
 * tops and messages. The constructor creates only some of these members, so code that reads a new
 * Player must expect the rest to be null.
 */
using System.Collections.Generic;

using Warship.Runtime.State.Resources;
using Warship.Models.Messages;
using Warship.Models.State.Awards;
using Warship.Models.State.Market;
using Warship.Models.State.Quests;
using Warship.Models.State.Achievements;
using Warship.Models.State.ShipState;
using Warship.Models.Tops;

namespace Warship.Models.State
{
    public class Player
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public string Region { get; set; }

        public int JoinCommunity { get; set; }

        public int CurrentShip { get; set; }

        #region Info
        public int Experience { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        #endregion

        #region Resources
        public Resources.Money Money { get; set; }
        public Warship.Runtime.State.Resources.Consumables Consumables { get; set; }
        public Warship.Runtime.State.Resources.Ammo Ammo { get; set; }
        public Warship.Runtime.State.Resources.Buffs Buffs { get; set; }
        public Resources.Bonuses Bonuses { get; set; }
        public Resources.Premium Premium { get; set; }

        public Dictionary<string, int> Randoms { get; set; }
        #endregion

        #region Logs Properties
        public Chests Chests { get; set; }
        #endregion

        public AwardsState Awards { get; set; }
        public SalesState Sales { get; set; }
        public Dictionary<int, StateShip> Ships { get; set; }
        public Statistics Statistics { get; set; }
        public List<Runtime.IO.BattleStoreResult> BattleResults { get; set; }
        /// <summary>
        /// Daily and Quests share the QuestState type and are both kept under string keys.
        /// </summary>
        public Dictionary<string, QuestState> Daily { get; set; }
        public Dictionary<string, QuestState> Quests { get; set; }
        public Dictionary<string, AchievementState> Achievements { get; set; }
         
        public Dictionary<string, TopStatePlayer> Tops { get; set; }
        public List<Message> Messages { get; set; }
        

        /// <summary>
        /// Premium, Bonuses, Statistics, the Ships, Daily, Quests, Achievements and Tops
        /// dictionaries and the Messages list are created here; Money, Consumables, Ammo, Buffs,
        /// Randoms, Chests, Awards, Sales and BattleResults are left null.
        /// </summary>
        public Player()
        {
            // A fresh Premium has the default EndTime, so IsActive is false for it.
            Premium = new Resources.Premium();
            
            Ships = new Dictionary<int, StateShip>();

            Daily = new Dictionary<string, QuestState>();
            Quests = new Dictionary<string, QuestState>();
            Achievements = new Dictionary<string, AchievementState>();

            Tops = new Dictionary<string, TopStatePlayer>();

            Messages = new List<Message>();
            Bonuses = new Resources.Bonuses();
            Statistics = new Statistics();
        }
         
    }
}
