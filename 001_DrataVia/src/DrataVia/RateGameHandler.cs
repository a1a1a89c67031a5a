/*
 * Decides, each time the map menu loads, whether to show the rate-game prompt. It does nothing
 * during the tutorial or once PlayerPrefs "FiveStars" holds the current app version. The first
 * prompt needs a "positive moment" worked out from the battles-since-level-6 counter and the last
 * battle. Later prompts need 24 hours since the last one. Show records the flag and the time
 * before it opens the UI.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    public class RateGameHandler
    {
        /// <summary>
        /// Thresholds: best finishing place, battle-count limits, hours between prompts and minimum
        /// player level.
        /// </summary>
        private Int32 winning_places = 3;
        private Int32 strong_positive_limit_show = 3;
        private Int32 medium_positive_limit_show = 5;
        private Int32 window_respawn_rate = 24;
        private Int32 min_player_level_show = 3;
        private readonly ICoroutine _coroutine;
         
        public RateGameHandler(App app, ICoroutine coroutine)
        {
            app.MapMenuLoaded += OnMapMenuLoaded;
            _coroutine = coroutine;
        }

        private void OnMapMenuLoaded(object sender, EventArgs e)
        {
            if (App.TutorialHandler.IsActive) return;

            bool app_rate_show = PlayerPrefs.GetString("FiveStars", "").Equals(Application.version);
            if (app_rate_show) return;

            int i = 0;
            int BattlesNoLevel6 = Settings.Inst.BattlesSinceLvl6.Int;

            bool b1 = App.Backend.PlayerLevel >= min_player_level_show 
                && App.Backend.SessionData.Battle.LastBattlePlace <= winning_places 
                && App.Backend.SessionData.Battle.WinInLastBattle;

            bool b2 = App.Backend.SessionData.Battle.WinInLastBattle 
                && !(App.Backend.PlayerLevel < min_player_level_show);

            // Example: a counter of 2 needs level 3+, a win and a place of 3 or better; 4 or 5
            // needs only level 3+ and a win; above 5 always counts as positive.
            bool strong_positive = BattlesNoLevel6 <= strong_positive_limit_show && b1;
            bool medium_positive = BattlesNoLevel6 > strong_positive_limit_show && BattlesNoLevel6 <= medium_positive_limit_show && b2;
            bool normal = BattlesNoLevel6 > medium_positive_limit_show;

            bool positive_moment = strong_positive || medium_positive || normal;

            // Measured from midnight of the last prompt's date and truncated to whole hours, so a
            // prompt shown at 20:00 can come back at 00:00 the next day.
            bool isRespawnRateGame = (int)(App.Backend.PlayerData.Now - Settings.Inst.LastRateUsShowedDate.DateTimeUTC.Date).TotalHours >= window_respawn_rate;
            bool notShowedYet = !Settings.Inst.RateShowed.Bool;

            if (i == 0)
            {
                if (notShowedYet && positive_moment)
                {                    
                    string EventName = "RateGame_PositiveMoment";
                    App.Analytics?.DebugEvent(EventName); App.Analytics?.ForceSend();  

                    Show();                
                }
                else if (!notShowedYet && isRespawnRateGame)
                {
                    string EventName = "RateGame_Timeout";
                    App.Analytics?.DebugEvent(EventName); App.Analytics?.ForceSend();

                    Show();
                }
            }
        }

        private void Show()
        {
            Settings.Inst.RateShowed.SetBool(true);
            Settings.Inst.LastRateUsShowedDate.SetDateTime(App.Backend.PlayerData.Now);
            App.UI.ShowRateGame();
        }
    }
}
