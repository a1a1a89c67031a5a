/*
 * Fetches the server list through ApiController and finishes the command on either outcome. A
 * fetch error is logged and reported to analytics before completing. A received list is handed to
 * FindBestServer, which runs as a coroutine on the supplied ICoroutine and completes the command.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.Client.Controllers;
using UnityEngine;
using Warship.Models.Data;

namespace DrataVia
{
   public class FindBestServerCommand : Command
   {
      private readonly ApiController _api;
      private readonly ICoroutine _coroutine;

      public FindBestServerCommand(ApiController api,ICoroutine coroutine)
      {
         _api = api;
         _coroutine = coroutine;
      }

      public override void DoCommand()
      {
         string eventName = "starting_FindBestServer";
         App.Analytics?.DebugEvent(eventName);
         App.Analytics?.ForceSend();
         // Both callbacks end in OnDoneCommand, so a failed fetch does not leave the command
         // unfinished.
         _api.GetServers(OnGetServers,err=>
         {
            Debug.LogError("ERROR "+err);
            
            eventName = "starting_FindBestServer_CantGetServer";
            App.Analytics?.DebugEvent(eventName,"error",err);
            App.Analytics?.ForceSend();
            OnDoneCommand();

         });
      }

      private void OnGetServers(List<ServerData> arr)
      {
         _coroutine.StartCoroutine(FindBestServer(arr));
      }
      
      private IEnumerator FindBestServer(List<ServerData> arr)
      {
         OnDoneCommand();
         yield break;
      }
      

   }
}
