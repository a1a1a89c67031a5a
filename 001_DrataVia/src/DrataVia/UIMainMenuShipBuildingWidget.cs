/*
 * Drives the main-menu shipyard widget: a status line, a notifier badge and a button that opens
 * the shipyard. Init subscribes to localization changes and to shipyard response updates. Each new
 * response is reduced to a count of completed operations, a list of pending ones and an estimated
 * finish time. UpdateStatus turns that cached state into one of four displays. A coroutine started
 * in OnEnable reruns UpdateStatus every five seconds, so the remaining time counts down between
 * responses.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Queue;
using Warship.Rest.Contracts.Responses.Shipyards;

namespace DrataVia
{
    [UsedImplicitly]
    public class UIMainMenuShipBuildingWidget : MonoBehaviour
    {
        #region Localization

        static string READY             = "main_menu_ship_building_ready";
        static string PARTS_READY       = "main_menu_ship_building_parts_ready";
        static string IN_PROGRESS       = "main_menu_ship_building_in_progress";
        static string NOT_AVAILABLE     = "main_menu_ship_building_not_available";

        #endregion

        #region UI

        [SerializeField]
        private Text statusText;

        [SerializeField]
        private Image notifier;
        [SerializeField]
        private Text notifierText;
      
        [SerializeField]
        private Button shipyardButton;

        #endregion

        private Localization loc;
        private string       locReady;
        private string       locPartsReady;
        private string       locInProgress;
        private string       locNotAvailable;
        private string locShortHour;
        private string locShortMinute;
        
        /// <summary>
        /// These are cached from the last shipyard response by UpdateFromLastResponse and read by
        /// UpdateStatus on every tick.
        /// </summary>
        private DateTime estimatedCompleteDateTime;
        private int completedOps;
        private OperationState[] progressOps;

        private Coroutine coroutine;
        /// <summary>
        /// Starts true, so until a response has been processed the queue is treated as empty.
        /// </summary>
        private bool noOps = true;
        
        private void UpdateLocalization()
        {
            locReady         = loc.Get(READY);
            locPartsReady    = loc.Get(PARTS_READY);
            locInProgress    = loc.Get(IN_PROGRESS);
            locNotAvailable  = loc.Get(NOT_AVAILABLE);
            locShortHour = loc.Get("time_hour_reduction");
            locShortMinute = loc.Get("time_min_reduction");
        }

        private void Start()
        {
            App.UIManager.Bind(shipyardButton, UIEnums.UIMainMenu_ShipYard, App.UI.ShowNewShipYard);
        }

        [UsedImplicitly]
        public void Init()
        {
            loc = Boot.Localization;
            loc.OnChanged += UpdateLocalization;
            App.UI.NewUiShipYard.LastResponseUpdated += UpdateFromLastResponse;

            UpdateLocalization();
            UpdateStatus();
        }

        /// <summary>
        /// Any earlier handle is stopped first, so only one timer loop runs.
        /// </summary>
        private void OnEnable()
        {
            if(coroutine != null)
                StopCoroutine(coroutine);
            coroutine = StartCoroutine(UpdateRoutine());
        }
        
        private void OnDestroy()
        {
            App.UIManager.UnBind(UIEnums.UIMainMenu_ShipYard);
        }

        private IEnumerator UpdateRoutine()
        {
            // One WaitForSeconds instance is reused. The first refresh comes five seconds after
            // enabling, then one every five seconds.
            var wait = new WaitForSeconds(5);
            yield return wait;

            while (true)
            {
                UpdateStatus();
                yield return wait;
            }
        }
        
        private void UpdateFromLastResponse()
        {
            // Idle and in-progress operations both count as pending, and only pending ones feed
            // the finish-time estimate.
            noOps = !App.UI.NewUiShipYard.LastResponse.Operations.Any();
            completedOps = App.UI.NewUiShipYard.LastResponse.Operations.Count(op => op.State == QueueOperationState.Complete);
            progressOps = App.UI.NewUiShipYard.LastResponse.Operations.Where(op => op.State == QueueOperationState.InProgress || op.State == QueueOperationState.Idle).ToArray();
            
            estimatedCompleteDateTime = App.Backend.PlayerData.Now + SolveQueues(progressOps);
            UpdateStatus();
        }
        
        /// <summary>
        /// Estimates how long all pending operations take when spread over ProcessQueueLimit
        /// parallel slots. Each task, longest first, goes to the slot with the least time so far,
        /// and the fullest slot's total is returned. For example, tasks of 4, 3, 2 and 1 hours on
        /// two slots fill as 4, 3, then 3+2=5, then 4+1=5, giving 5 hours.
        /// </summary>
        private TimeSpan SolveQueues(OperationState[] progressOps)
        {
            var queues = new System.Collections.Generic.List<TimeSpan>(progressOps.Length);

            foreach (var op in progressOps)
            {
                switch (op.State)
                {
                    // Idle operations use their server estimate, or zero when none is given.
                    // In-progress ones use the configured delay of the Woods entry in the first
                    // static response whose Id matches their ConfigId, and Single requires exactly
                    // one such entry.
                    case QueueOperationState.Idle:
                        queues.Add(op.Estimated ?? TimeSpan.Zero);
                        continue;
                    case QueueOperationState.InProgress:
                        queues.Add(App.UI.NewUiShipYard.staticResponse.First().Woods.Single(x => x.Id == op.ConfigId).DelayTime);
                        break;
                }
            }
               
            // Descending order matters: Pop takes tasks from the front of the list, so the longest
            // ones are placed first onto the emptiest slot.
            var sortedTasks = queues.OrderByDescending(op => op).ToList();
                
            var queueCount = App.UI.NewUiShipYard.LastResponse.ProcessQueueLimit;
            var queuesDictionary = new System.Collections.Generic.Dictionary<int, TimeSpan>();
                
            for (var i = 0; i < queueCount; i++)
            {
                queuesDictionary.Add(i, TimeSpan.Zero);
            }
                
            while (sortedTasks.Count > 0)
            {
                var minKey = queuesDictionary.Aggregate((left, right) => left.Value < right.Value ? left : right).Key;
                queuesDictionary[minKey] += sortedTasks.Pop();
            }

            var maxKey = queuesDictionary.Aggregate((left, right) => left.Value > right.Value ? left : right).Key;
            return queuesDictionary[maxKey];
        }

        /// <summary>
        /// Picks the first state that applies, in this order: ready to build, parts ready, in
        /// progress with a countdown, otherwise not available. It does nothing until the shipyard
        /// and its last response exist.
        /// </summary>
        private void UpdateStatus()
        {
            if (App.UI.NewUiShipYard == null || App.UI.NewUiShipYard.LastResponse == null)
                return;

            // The ready state needs at least one non-Fake ship for which LackShip is true, and no
            // operations in the queue.
            if (App.Backend.Ships.Count(ship => !ship.Fake && App.Backend.LackShip(ship.Id)) > 0 && noOps)
            {
                statusText.text = locReady;
                notifier.gameObject.SetActive(true);
                notifierText.text = "!";
                return;
            }

            if (completedOps > 0)
            {
                statusText.text = string.Format(locPartsReady, completedOps.ToString());
                notifier.gameObject.SetActive(true);
                notifierText.text = completedOps.ToString();
                return;
            }
                
            if (progressOps != null && progressOps.Length > 0)
            {
                var time = estimatedCompleteDateTime - App.Backend.PlayerData.Now;
                // A non-positive remainder means the cached estimate is stale. A sync is
                // requested, and the text is left unchanged for now.
                if (time <= TimeSpan.Zero)
                {
                    Debug.LogWarning($"Estimated shipyard operations remaining time is {time}, need to sync data now!");
                    App.UI.NewUiShipYard.Sync(null);
                    return;
                }
                
                // Hours are floored from TotalHours, so they can exceed 24. Minutes are not
                // zero-padded, so 2 hours 5 minutes shows 2 and 5 with the localized suffixes.
                statusText.text = string.Format(locInProgress, $"{Math.Floor(time.TotalHours)}{locShortHour}:{time.Minutes}{locShortMinute}");
                notifier.gameObject.SetActive(false);
                notifierText.text = "";
                return;
            }
            
            statusText.text = locNotAvailable;
            notifier.gameObject.SetActive(true);
            notifierText.text = "!";
        }
    }    
}
