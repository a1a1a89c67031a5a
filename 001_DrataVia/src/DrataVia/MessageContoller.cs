/*
 * Shows the player's pending messages one by one as dialog windows: Init shows the first, each
 * NextMessage shows the next after half a second, and once all are shown the backend applies them
 * before endCallback fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Warship.Models.Messages;
using Object = UnityEngine.Object;
using Warship.Models;
using Common.Models.Results;

namespace DrataVia
{
	public class MessageContoller
	{
		private int _cnt;
		private List<Message> _messages;

		public UnityAction endCallback;
		
		public void Init()
		{		
			_messages = App.Backend.PlayerData.Player.Messages;
			
			// With no messages nothing is shown and endCallback fires at once.
			if (_messages.Count == 0)
			{
				endCallback.Invoke();
				return;
			}
			
			(_messages[_cnt] as IMessageView).ShowDialogWindow();
			_cnt++;
		}

		public void NextMessage()
		{
			if (_messages.Count <= _cnt)
			{
				App.Backend.Actions.ApplyMessages(App.Backend.PlayerData, result =>
				{
					endCallback.Invoke();
				});
				return;
			}

			Boot.WaitTime(0.5f, () =>
			{
				(_messages[_cnt] as IMessageView).ShowDialogWindow();
				_cnt++;
			});
		}
	}
}
