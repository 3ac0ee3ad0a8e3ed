/*
 * On pause it cancels pending notifications and schedules four reminders, at one, two, three and
 * seven days; on resume it cancels them all.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

public class Notification : MonoBehaviour
{
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Cancelling first stops repeated pauses from stacking duplicate reminders.
            NotificationManager.CancelAll();
            NotificationManager.SendWithAppIcon(TimeSpan.FromDays(1), "Route", "Ready for a challenge?", Color.blue,
                NotificationIcon.Bell);
            NotificationManager.SendWithAppIcon(TimeSpan.FromDays(2), "Route", "Ready for a challenge?", Color.blue,
                NotificationIcon.Bell);
            NotificationManager.SendWithAppIcon(TimeSpan.FromDays(3), "Route", "Ready for a challenge?", Color.blue,
                NotificationIcon.Bell);
            NotificationManager.SendWithAppIcon(TimeSpan.FromDays(7), "Route", "We missed you! Are you up for the challenge again?", Color.blue,
                NotificationIcon.Bell);
        }
        else
        {
            NotificationManager.CancelAll();
        }
    }
}
