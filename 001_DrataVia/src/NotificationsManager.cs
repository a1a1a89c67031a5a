/*
 * Rebuilds local notifications for ship timers: every pending notification is cancelled, then each
 * ship's hull, sail and hand wheel timer that is still running gets one notification titled with
 * the ship name. Delivery times are moved out of the night window before scheduling.
 */
using System;
using Assets.SimpleAndroidNotifications;
using DrataVia;
using UnityEngine;

public class NotificationsManager : BaseObj
{
    static TimeSpan minTime = new TimeSpan(9, 0, 0);
    static TimeSpan maxTime = new TimeSpan(21, 0, 0);

    public void UpdateShipsNotifications()
    {
        NotificationManager.CancelAll();
        foreach (var state in App.Backend.PlayerData.Player.Ships)
        {
            TimeSpan? remaining;

            {
                var time = state.Value.Hull.Time;
                if (time != null)
                {
                    // The remaining time is taken from the backend clock and then added to the
                    // device clock, so the alert fires after the same span even if the two clocks
                    // differ.
                    remaining = time - App.Backend.PlayerData.Now;

                    if (remaining.Value.TotalSeconds > 0)
                    {
                        SendNotification(App.Backend.Ships[state.Key].Name, Boot.Localization.Get("notification_ships_hull"), DateTime.Now + remaining.Value);
                    }
                }
            }

            {
                var time = state.Value.Sail.Time;
                if (time != null)
                {
                    remaining = time - App.Backend.PlayerData.Now;

                    if (remaining.Value.TotalSeconds > 0)
                    {
                        SendNotification(App.Backend.Ships[state.Key].Name, Boot.Localization.Get("notification_ships_sail"), DateTime.Now + remaining.Value);
                    }
                }
            }

            {
                var time = state.Value.Handweel.Time;
                if (time != null)
                {
                    remaining = time - App.Backend.PlayerData.Now;

                    if (remaining.Value.TotalSeconds > 0)
                    {
                        SendNotification(App.Backend.Ships[state.Key].Name, Boot.Localization.Get("notification_ships_handWheel"), DateTime.Now + remaining.Value);
                    }
                }
            }
        }
    }

    public void SendNotification(string header, string description, DateTime time)
    {
        time = checkForNight(time);
        // The adjusted time is turned back into a delay from now for the notification call.
        SendNotification(time - DateTime.Now, header, description);
    }
    /// <summary>
    /// Times before 09:00 move to 09:00 the same day and times after 21:00 to 09:00 the next day;
    /// for example 22:30 gets 1:30 plus 9:00 added. Exactly 21:00 stays as it is.
    /// </summary>
    private static DateTime checkForNight(DateTime date)
    {
        var tm = date.TimeOfDay;
        var res = date;
        if (tm < minTime)
        {
            res = res.Add(minTime - tm);
        }
        if (tm > maxTime)
        {
            var m = new TimeSpan(24, 0, 0);
            res = res.Add((m - tm) + minTime);
        }
        return res;

    }
    private static void SendNotification(TimeSpan wait, string title, string body)
    {
        // Send notification and provide your own color that will be applied on small icon
        NotificationManager.SendWithAppIcon(wait, title, body, new Color(0, 0.6f, 1), NotificationIcon.Bell);

    }
}
