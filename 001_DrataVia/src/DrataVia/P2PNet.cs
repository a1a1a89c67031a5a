/*
 * Wraps the Photon client so the rest of the game can connect, find or create a match room, and
 * react to network events. Init stores a one-shot callback and InitializeConnection starts the
 * connection; reaching the master server fires that callback and then the ConnectToMaster event.
 * JoinRandomRoom falls back to CreateRoom when no room matches, and a failed direct join retries
 * that same path after half a second. The room's creator then either spawns the shared MatchEvent
 * object or, if the room is too old, hides it and leaves. A timer set on joining closes rooms
 * still open after a delay.
 */
using System;
using System.Collections.Generic;
using CommonModels = Common.Models;
using UnityEngine;
using Warship.Models.State;
using Warship.Runtime;

namespace DrataVia
{
	/// <summary>
	/// Implements Photon's callback interface; most failure callbacks are re-raised as C# events
	/// and logged to analytics.
	/// </summary>
	public class P2PNet : BaseObj, IPunCallbacks
	{
		private Action initCallback;
		private PhotonPrefabPool pool;

		public event EventHandler ConnectToMaster;

		public event EventHandler LeftRoom;

		public event EventHandler<EventArgsGeneric<DisconnectCause>> FailedToConnectToPhoton;

		public event EventHandler<EventArgsGeneric<DisconnectCause>> ConnectionFail;

		public event EventHandler DisconnectedFromPhoton;

		public event EventHandler PhotonPlayerDisconnected;

		public bool IsMaster
		{
			get
			{
				return PhotonNetwork.isMasterClient;
			}
		}

		/// <summary>
		/// Registers a pooled prefab factory with Photon; OnLeftRoom clears this same pool, so
		/// objects do not outlive a room.
		/// </summary>
		protected override void OnSpawn()
		{
			pool = Boot.Create<PhotonPrefabPool>();
			PhotonNetwork.PrefabPool = pool;
		}

		public void SetPlayerName(string name)
		{
			PhotonNetwork.playerName = name;
		}
		/// <summary>
		/// The fallback options, with caching off, are used only when the caller passes null
		/// options.
		/// </summary>
		public bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
		{
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions { TargetActors = new int[1], CachingOption = EventCaching.DoNotCache };
			return PhotonNetwork.RaiseEvent(eventCode, eventContent, sendReliable, options ?? raiseEventOptions);
		}

		/// <summary>
		/// Does not connect; call it before InitializeConnection so the callback is stored by the
		/// time the master server is reached. Photon will not remove a leaving player's objects on
		/// its own.
		/// </summary>
		public void Init(Action _callback)
		{
			initCallback = _callback;

			PhotonNetwork.autoJoinLobby = false;
			PhotonNetwork.autoCleanUpPlayerObjects = false;

			Debug.LogFormat("Starting Photon");
		}

		public void OnConnectedToMaster()
		{
			PhotonNetwork.FetchServerTimestamp();

			// The field is cleared before the call, so one Init callback runs at most once even if
			// the master is reached again; it runs before ConnectToMaster subscribers.
			Action action = initCallback;
			initCallback = null;
			if (null != action)
			{
				action();
			}

			ConnectToMaster.SafeRaise(this, EventArgs.Empty);
		}

		public ExitGames.Client.Photon.Hashtable CreatePlayerProps(string profileToken)
		{
			var ship = App.Backend.GetCurrentPlayerShip();

			var props = new ExitGames.Client.Photon.Hashtable();
			props.Add("Profile", profileToken);
			props.Add("ship", App.Backend.CurrentShip);
			props.Add("level", App.Backend.PlayerLevel);
			// Premium flags are true only when the installed item id equals the given string
			// exactly.
			props.Add("main_prem", ship.Main.Installed == "ft42");
			props.Add("sup_prem", ship.Support.Installed == "ft14");
			// Enum values are stored as ints so they travel in the Photon hashtable.
			props.Add("ship_flag", (int)App.Backend.CurrentShip.GetShipFlag());
			props.Add("ship_sails", (int)App.Backend.CurrentShip.GetShipSkin());
			return props;
		}

		public void JoinRandomRoom(ExitGames.Client.Photon.Hashtable hashTable, byte maxPlayers)
		{
			PhotonNetwork.JoinRandomRoom(hashTable, maxPlayers);
			var photonTimeDone = "starting_JoinRandomRoom";
			App.Analytics?.DebugEvent(photonTimeDone);
			App.Analytics?.ForceSend();
		}

		/// <summary>
		/// Reached both from Photon and from OnPhotonJoinRoomFailed; either way the player becomes
		/// the creator of a new room.
		/// </summary>
		public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
		{
			Debug.Log("Creating Room");
			CreateRoom();
		}

		private void CreateRoom()
		{
			ExitGames.Client.Photon.Hashtable props = App.Match.GetNewRoomProps();
			var selectedMode = App.Match.GetSelectedBattleModeDataByMode();

			props["MaxPlayers"] = selectedMode.MaxPlayers;

			props["MultiSpawn"] = true;

			// Room capacity comes from the selected battle mode; the lobby sees only the fields in
			// RoomProps.LobbyFields.
			if (!PhotonNetwork.CreateRoom(null, new RoomOptions()
			{
				MaxPlayers = (byte)selectedMode.MaxPlayers,
				CustomRoomPropertiesForLobby = RoomProps.LobbyFields,
				CustomRoomProperties = props,
				EmptyRoomTtl = 10,
				PlayerTtl = 100
			}, null))
			{
				var photonTimeError = "starting_CreateRoomNOTTutorial_ERROR_NOT_CREATED";
				App.Analytics?.DebugEvent(photonTimeError);
				App.Analytics?.ForceSend();
				// Reuses the Photon failure handler with null args, which logs and raises
				// ExitFromStuckRoom only if the client is disconnected.
				OnPhotonCreateRoomFailed(null);
			}
			else
			{
				var photonTimeEnough = "starting_CreateRoomNOTTutorial";
				App.Analytics?.DebugEvent(photonTimeEnough);
				App.Analytics?.ForceSend();
			}
		}

		/// <summary>
		/// Runs only on the client that created the room, so only that client spawns MatchEvent.
		/// </summary>
		public void OnCreatedRoom()
		{
			var photonTimeEnough = "starting_RoomWasCreated";
			App.Analytics?.DebugEvent(photonTimeEnough);
			App.Analytics?.ForceSend();
			// Rooms made by CreateRoomTutorial carry the "tutorial" key, so they are hidden and
			// closed to matchmaking at once.
			if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("tutorial"))
			{
				PhotonNetwork.room.IsVisible = false;
				PhotonNetwork.room.IsOpen = false;
				Debug.Log("<color=red><b>TUTOR ROOM!!!!</b></color>");
			}

			if (IsRoomAddled())
			{
				Debug.LogError("Error Room Addled!");
				if (PhotonNetwork.room != null)
				{
					// Closing before leaving stops others from joining the room on the way out.
					PhotonNetwork.room.IsVisible = false;
					PhotonNetwork.room.IsOpen = false;
				}
				App.BattleFinalizer.LeaveRoom();
			}
			else
			{
				CreateMatchEvent();
			}
		}

		/// <summary>
		/// Requires being in a room with a "t" entry stored as an int. Example: created at 1000 and
		/// now 1120 gives a delta of 120, so the room counts as too old; at 1119 it does not. A
		/// room with no "t" is never too old.
		/// </summary>
		bool IsRoomAddled()
		{
			var roomProps = RoomProps.FromHashtable(PhotonNetwork.room.CustomProperties);
			var mode = App.Backend.Modes[(int)roomProps.mode];

			var timestamp = CommonModels.Data.TimeUtils.GetUnixTimeStamp();
			if (PhotonNetwork.room.CustomProperties.ContainsKey("t"))
			{
				var timeCreate = (int)PhotonNetwork.room.CustomProperties["t"];
				var delta = timestamp - timeCreate;
				return (delta >= 120);
			}
			return false;
		}

		public void OnJoinedRoom()
		{
			Debug.Log("Joined Room \"" + PhotonNetwork.room.Name + "\"");
			startBattleTime = Time.time;
			// Schedules the stuck-room check 60 seconds after joining (20 + 40).
			Invoke(nameof(CheckRoomAndCloseIfStuck), offsetTimeBattle + 40.0f);
		}

		public void OnLeftRoom()
		{
			Debug.Log(" ************** Photon Left Room ************  ");
			pool.Clear();
			LeftRoom.SafeRaise(this, EventArgs.Empty);
		}

		public void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			Debug.LogFormat("Failed To Connect To Photon \"{0}\" Connecting again...", cause);
			FailedToConnectToPhoton.SafeRaise(this, new EventArgsGeneric<DisconnectCause>(cause));
			var photonTimeEnough = "starting_FailedToConnectToPhoton" + cause.ToString();
			App.Analytics?.DebugEvent(photonTimeEnough);
			App.Analytics?.DebugEvent("starting_Photon_OnFailedToConnectToPhoton", "DisconnectCause", cause.ToString());
			App.Analytics?.ForceSend();
		}
		public void OnConnectionFail(DisconnectCause cause)
		{
			Debug.Log("Photon Connection Failed " + cause);
			ConnectionFail.SafeRaise(this, new EventArgsGeneric<DisconnectCause>(cause));
			var photonTimeEnough = "starting_OnConnectionFail" + cause.ToString();
			App.Analytics?.DebugEvent(photonTimeEnough);
			App.Analytics?.DebugEvent("starting_Photon_OnConnectionFail", "DisconnectCause", cause.ToString());
			App.Analytics?.ForceSend();
		}

		public void OnDisconnectedFromPhoton()
		{
			Debug.Log("Disconnected From Photon!");
			DisconnectedFromPhoton.SafeRaise(this, EventArgs.Empty);
		}

		public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
			Debug.Log("OnPhotonPlayerDisconnected .. ");
			PhotonPlayerDisconnected.SafeRaise(this, EventArgs.Empty);
		}

		public void InitializeConnection(Action<DisconnectCause> connectErrorCallback = null)
		{
			Debug.Log("Connect >>>> " + PhotonNetwork.ServerAddress);
			PhotonNetwork.ConnectUsingSettings(Application.version);
			// Declared as null first so the lambda can unsubscribe itself; after the first connect
			// failure it removes itself and passes the cause to the optional callback.
			EventHandler<EventArgsGeneric<DisconnectCause>> tmp = null;
			tmp = (sender, eventArgs) =>
			{
				Debug.LogError("CANNOT CONNECT TO PHOTON SERVER!!! BECAUSE " + eventArgs.Object1);
				FailedToConnectToPhoton -= tmp;
				connectErrorCallback?.Invoke(eventArgs.Object1);
			};
			FailedToConnectToPhoton += tmp;
		}

		public void OnPhotonMaxCccuReached()
		{
			Debug.LogError("Photon Max Cccu Reached");
		}

		public void OnConnectedToPhoton()
		{
			Debug.Log("Connected To Photon");
		}

		public void OnJoinedLobby()
		{
			Debug.Log("Photon Joined Lobby");
		}

		public void OnLeftLobby()
		{
			Debug.Log("Photon Left Lobby");
		}

		public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			if (codeAndMsg == null)
			{
				Debug.LogError("PHOTON CREATE ROOM FAILED AND args null");
			}
			else
			{
				Debug.LogError("Photon Create Room Failed " + codeAndMsg[0] + " " + codeAndMsg[1]);
			}

			// Only a disconnected client is sent out of the stuck room; a connected one just logs.
			if (!PhotonNetwork.connected)
				App.EventsManager.Raise(EventLogic.ExitFromStuckRoom);
		}

		public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			if (codeAndMsg == null )
			{
				Debug.LogError("PHOTON JOIN ROOM FAILED AND args null");
			}
			else
			{
				Debug.LogWarning("Photon Join Room Failed " + codeAndMsg[0] + " " + codeAndMsg[1]);
			}
			// Waits half a second, then creates a new room through the random-join failure path.
			Boot.WaitTime(0.5f, () => OnPhotonRandomJoinFailed(codeAndMsg));
		}

		const int offsetTimeBattle = 20;
		double startBattleTime;
		/// <summary>
		/// Acts only in a room and at least 20 seconds after joining. From the 60-second timer the
		/// time check always passes; from a master switch 10 seconds in, it returns early. Only the
		/// master closes and hides a room that is still open or visible, and ends the tutorial wait
		/// screen if it is shown.
		/// </summary>
		void CheckRoomAndCloseIfStuck()
		{
			if (!PhotonNetwork.inRoom)
				return;

			var isWithOffsetMatchTime = Time.time - offsetTimeBattle >= startBattleTime;
			if (!isWithOffsetMatchTime)
				return;

			if (PhotonNetwork.isMasterClient && (PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible))
			{
				PhotonNetwork.room.IsOpen = false;
				PhotonNetwork.room.IsVisible = false;
				if (App.UI.WaitTutor.gameObject.activeInHierarchy)
					App.EventsManager.Raise(EventLogic.ExitFromStuckRoom);
				Debug.Log("Room closed and Invisibility");
			}
		}

		public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
		{
			CheckRoomAndCloseIfStuck();
		}

		public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
		{
			Debug.Log("Photon Player Connected " + newPlayer.NickName);
		}

		/// <summary>
		/// Any change in a player's activity closes and hides the current room.
		/// </summary>
		public void OnPhotonPlayerActivityChanged(PhotonPlayer otherPlayer)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.room.IsVisible = false;
		}

		public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
		}

		public void OnPhotonInstantiate(PhotonMessageInfo info)
		{
		}

		public void OnReceivedRoomListUpdate()
		{
		}

		public void OnLobbyStatisticsUpdate()
		{
		}

		public void OnUpdatedFriendList()
		{
		}

		public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
		{
		}

		public void OnOwnershipRequest(object[] viewAndPlayer)
		{
		}

		public void OnOwnershipTransfered(object[] viewAndPlayers)
		{
		}

		public void OnCustomAuthenticationFailed(string debugMessage)
		{
		}

		public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
		{
		}

		public void OnWebRpcResponse(ExitGames.Client.Photon.OperationResponse response)
		{
		}

		/// <summary>
		/// Example: connected and ready with a ping of 620 ms gives true; when not ready it gives
		/// false whatever the ping.
		/// </summary>
		public bool HasConnectionError()
		{
			return PhotonNetwork.connectedAndReady && GetPing() > 500;
		}

		public int GetPing()
		{
			return PhotonNetwork.GetPing();
		}

		public void Disconnect()
		{
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
		}
		private void CreateMatchEvent()
		{
			PhotonNetwork.Instantiate("MatchEvent", Vector3.zero, Quaternion.identity, 0);
		}

		/// <summary>
		/// The MaxPlayers property takes the argument unless it is negative, then the tutorial
		/// handler's value. Room capacity still comes from the selected mode. The mode is always
		/// set to Tutor, and the timing fields are set only while the tutorial is active.
		/// </summary>
		public void CreateRoomTutorial(int maxPlayers = -1)
		{
			ExitGames.Client.Photon.Hashtable props = App.Match.GetNewRoomProps();
			var selectedMode = App.Match.GetSelectedBattleModeDataByMode();

			props["MaxPlayers"] = maxPlayers < 0 ? App.TutorialHandler.MaxPlayers : maxPlayers;


			if (App.TutorialHandler.IsActive)
			{
				props["tutorial"] = 10;
				if (PlayerPrefs.HasKey("FirstBattleCompleted"))
				{
					props["GatheringTime"] = 1;
				}
                else
                {
					props["GatheringTime"] = 1;
				}
				props["LoadingTime"] = 10;
				props["StartTime"] = 5;
				props["MatchTime"] = 3600;
			}
			props["mode"] = (int)CommonModels.Data.GameMode.Tutor;


			if (!PhotonNetwork.CreateRoom(null, new RoomOptions()
			{
				MaxPlayers = (byte)selectedMode.MaxPlayers,
				CustomRoomPropertiesForLobby = RoomProps.LobbyFields,
				CustomRoomProperties = props,
				EmptyRoomTtl = 10,
				PlayerTtl = 100
			}, null))
			{
				var photonTimeError = "starting_CreateRoomTutorial_ERROR_NOT_CREATED";
				App.Analytics?.DebugEvent(photonTimeError);
				App.Analytics?.ForceSend();
				OnPhotonCreateRoomFailed(null);
			}
			else
			{
				var photonTimeEnough = "starting_CreateRoomTutorial";
				App.Analytics?.DebugEvent(photonTimeEnough);
				App.Analytics?.ForceSend();
			}
		}
	}
}
