// Stands in for Simple Android Notifications (Assets.SimpleAndroidNotifications), a device service: it records the notifications scheduled (NotificationManager.Scheduled) and cancels them; none is shown here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    /// <summary>A notification scheduled for a time.</summary>
    public sealed class ScheduledNotification
    {
        internal ScheduledNotification(int id, DateTime time, string title, string message)
        {
            Id = id;
            Time = time;
            Title = title;
            Message = message;
        }

        public int Id { get; }
        /// <summary>When it is due, local time.</summary>
        public DateTime Time { get; }
        public string Title { get; }
        public string Message { get; }
    }

    public static class NotificationManager
    {
        private static int _lastId;

        /// <summary>For tests: the notifications scheduled and not cancelled, in order.</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        /// <summary>Schedules a notification after the delay, with the app's icon tinted; returns its id.</summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            var notification = new ScheduledNotification(++_lastId, DateTime.Now + delay, title, message);
            Scheduled.Add(notification);
            Debug.Log($"NotificationManager: #{notification.Id} \"{title}\" at {notification.Time:yyyy-MM-dd HH:mm:ss}");
            return notification.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("NotificationManager: all cancelled");
        }
    }
}
