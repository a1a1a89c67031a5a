/*
 * Leaves the current Photon room if the client is in one, then completes at once without waiting
 * for the leave.
 */
using Common;
using UnityEngine;

namespace DrataVia
{
	public class LeaveRoomCommand : Command
	{
		private float _seconds;

		public override void DoCommand()
		{
			Debug.Log("LeaveRoomCommand");

			if(PhotonNetwork.inRoom)
			{
				PhotonNetwork.LeaveRoom(false);
			}
					
			OnDoneCommand();
		}
	}
}
