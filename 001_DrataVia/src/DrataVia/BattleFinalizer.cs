/*
 * Ends a battle in response to exit requests, match results and network failures, all subscribed
 * in the constructor. Exit paths that have a concrete Match first record end and death times and
 * send battle-end and ship analytics. They then call ExitFromBattle, which applies the reward and
 * runs the exit behaviour. Victory and defeat each run their own behaviour. Start, finish,
 * self-death and the menu path only write to the log.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace DrataVia
{

    public class BattleFinalizer
    {
        private readonly IEventsManager<EventLogic> _eventsManager;
        private readonly IMatch _match;

        public BattleFinalizer(IEventsManager<EventLogic> eventsManager, IMatch match)
        {
            this._eventsManager = eventsManager;
            this._eventsManager.Subscribe(EventLogic.ExitFromBattle, this.OnExitFromBattle);
            this._eventsManager.Subscribe(EventLogic.ExitFromBattleByGameClose, this.OnExitFromBattleByGameClose);
            this._eventsManager.Subscribe(EventLogic.ExitFromStuckRoom, this.OnExitStuckRoom);

            this._match = match;
            this._match.StartMatch += this.OnStartMatch;
            this._match.FinishMatch += this.OnFinishMatch;
            this._match.SelfPlayerDeath += this.OnSelfPlayerDeath;
            this._match.SelfPlayerVictory += this.OnSelfPlayerVictory;
            this._match.SelfPlayerDefeat += this.OnSelfPlayerDefeat;

            App.Net.ConnectionFail += this.OnConnectionFail;
            App.Net.FailedToConnectToPhoton += this.OnFailedToConnectToPhoton;
            App.Net.DisconnectedFromPhoton += this.OnDisconnectedFromPhoton;
            App.Net.PhotonPlayerDisconnected += this.OnPhotonPlayerDisconnected;
        }        

        private void OnExitFromBattle(object sender, EventArgsGeneric<object[]> e)
        {
            Debug.Log("OnExitFromBattle ==========>>>>> EXIT FROM BATTLE");

            // Analytics need the concrete Match type. A player still alive when leaving gets the
            // end time as death time and quit reason Leave; an already dead player is reported as
            // Normal.
            if (this._match is Match)
            {
                (this._match as Match).MatchEndTime = App.Backend.PlayerData.Now;
                if (!(this._match as Match).PlayerIsDead)
                {
                    (this._match as Match).MatchSelfDeathTime = App.Backend.PlayerData.Now;
                    AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.Leave);
                }
                else
                {
                    AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.Normal);
                }
                AnalyticsData.ShipSpawn((this._match as Match), App.PlayersHolder.SelfShip);
            }

            this.ExitFromBattle();
        }

        private void OnExitFromBattleByGameClose(object sender, EventArgsGeneric<object[]> e)
        {
            Debug.Log("OnExitFromBattleByGameClose ===>>=======>>>>> EXIT FROM BATTLE BY DROPPING DA PHONE");

            if (_match != null && _match is Match)
            {
                (this._match as Match).MatchEndTime = App.Backend.PlayerData.Now;
                // Closing the game reports CloseGame whether or not the player died; only the
                // death-time fill-in differs.
                if (!(this._match as Match).PlayerIsDead)
                {
                    (this._match as Match).MatchSelfDeathTime = App.Backend.PlayerData.Now;
                    AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.CloseGame);
                }
                else
                {
                    AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.CloseGame);
                }
                AnalyticsData.ShipSpawn((this._match as Match), App.PlayersHolder.SelfShip);
            }
            else
            {
                AnalyticsData.BattleEnd(this._match as Match, AnalyticsData.QuitReason.CloseGame);
            }

            this.ExitFromBattle();
        }

        private void OnExitStuckRoom(object sender, EventArgsGeneric<object[]> e)
        {
            Debug.Log("OnExitStuckRoom ===>> ROOM WAS BAD SO I QUIT BATTLE");
            // A stuck room exits without recording times or analytics.
            this.ExitFromBattle();
        }

        private void ExitFromBattle()
        {
            Debug.Log($"BattleFinalizer: ExitFromBattle() => ExitFromBattleBehaviour();");
                      
            // The reward is applied with false before the exit behaviour runs.
            this._match.ApplyReward(false);

            ExitFromBattleBehaviour ifab = new ExitFromBattleBehaviour();
            ifab.Handle();
        }

        private void OnConnectionFail(object sender, EventArgsGeneric<DisconnectCause> cause)
        {
            Debug.Log($"BattleFinalizer: OnConnectionFail");
            // A connection failure ends the battle only while in game; the debug analytics event
            // is sent in every case.
            if (this._match.InGame)
            {
                if (this._match is Match)
                {
                    (this._match as Match).MatchEndTime = App.Backend.PlayerData.Now;
                    if (!(this._match as Match).PlayerIsDead)
                    {
                        (this._match as Match).MatchSelfDeathTime = (this._match as Match).MatchEndTime;
                        AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.Disconnect);
                    }
                    else
                    {
                        AnalyticsData.BattleEnd((this._match as Match), AnalyticsData.QuitReason.Disconnect);
                    }
                    AnalyticsData.ShipSpawn((this._match as Match), App.PlayersHolder.SelfShip);
                }
                this.ExitFromBattle();
            }

            string name = "Photon_Connection_Fail";
            // Analytics may be absent, in which case the event and forced send are skipped.
            App.Analytics?.DebugEvent(name, cause.ToString());
            App.Analytics?.ForceSend();
        }

        private void OnPhotonPlayerDisconnected(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnPhotonPlayerDisconnected");
            this.ToMenu();
        }

        private void OnFailedToConnectToPhoton(object sender, EventArgsGeneric<DisconnectCause> cause)
        {
            Debug.Log($"BattleFinalizer: OnFailedToConnectToPhoton cause = {cause.Object1}");
            // Unlike a connection failure, a failed connect exits without an in-game check or
            // analytics.
            this.ExitFromBattle();
        }

        private void OnDisconnectedFromPhoton(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnDisconnectedFromPhoton");
            this.ToMenu();
        }

        private void OnFinishMatch(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnFinishMatch");
        }

        private void OnStartMatch(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnStartMatch");
        }

        private void ToMenu()
        {
            Debug.Log($"BattleFinalizer: TO MENU");
        }

        public void LeaveRoom()
        {
            Debug.Log($"BattleFinalizer: LeaveRoom");
            // Leaving the room takes the same path as the exit event; the handler ignores its null
            // arguments.
            this.OnExitFromBattle(null, null);
        }

        private void OnSelfPlayerDeath(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnSelfPlayerDeath");
        }

        private void OnSelfPlayerVictory(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnSelfPlayerVictory");

            VictoryBehaviour vb = new VictoryBehaviour();
            vb.Handle();
        }

        private void OnSelfPlayerDefeat(object sender, EventArgs e)
        {
            Debug.Log($"BattleFinalizer: OnSelfPlayerDefeat");

            DefeatBehaviour db = new DefeatBehaviour(false);
            db.Handle();
        }
    }
}
