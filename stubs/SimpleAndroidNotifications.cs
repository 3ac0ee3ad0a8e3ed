// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications): SendWithAppIcon keeps
// the reminder in a static list of scheduled ones and logs it; CancelAll empties the list and logs it. Nothing is
// ever shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Message,
        Star
    }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        // The reminders scheduled and not cancelled, oldest first.
        public static readonly List<NotificationParams> scheduled = new List<NotificationParams>();
        private static int lastId;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor,
            NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            var notification = new NotificationParams
            {
                Id = ++lastId,
                Delay = delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon
            };
            scheduled.Add(notification);
            Debug.Log("Notification scheduled in " + delay.TotalDays.ToString("0.##", CultureInfo.InvariantCulture) +
                      " days: " + title + " - " + message);
            return notification.Id;
        }

        public static void CancelAll()
        {
            Debug.Log("Notifications cancelled: " + scheduled.Count);
            scheduled.Clear();
        }
    }
}
