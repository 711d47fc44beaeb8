/*
 * Runs a service that, while ConsoleFramework's badge total stays above zero, calls the SyncUtil
 * offline send methods about once a minute. OnCreate claims the static startedClassId slot and, on
 * Android 8.0 and later, posts a foreground notification; OnStartCommand starts CheckAvailable
 * once per instance. The loop exits and stops the service when the total reaches zero, clearing
 * the slot for the next start.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using System.Threading.Tasks;
using DALRENEX.Services;
using DALRENEX.Util;
using Xamarin.Forms;
using AndroidX.Core.App;

namespace DALRENEX.Droid
{
    [Service]
    public class PeriodicService : Service
    {
        private int classId = 875430456;
        /// <summary>
        /// True once this instance's resend loop runs, so a later start adds no second loop.
        /// </summary>
        private bool checking;
        /// <summary>
        /// Static, so every instance shares it; 0 means no instance holds the slot, and
        /// CheckAvailable resets it to 0 on exit.
        /// </summary>
        private static int startedClassId = 0;

        public override void OnCreate()
        {
            base.OnCreate();

            // Only the first creation since the last reset posts the channel and foreground
            // notification.
            if (startedClassId == 0)
            {
                startedClassId = classId;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    string NOTIFICATION_CHANNEL_ID = "hunt_harvest_periodic_service";
                    var notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID,
                                                                      "Hunt Harvest Background",
                                                                      NotificationImportance.Default);
            (GetSystemService(Context.NotificationService) as NotificationManager)
                    .CreateNotificationChannel(notificationChannel);

                    // SetTimeoutAfter(10000) removes the notification after 10 seconds.
                    var notification = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                       .SetContentTitle("Hunt Harvest will transmit your unsubmitted ")
                       .SetTimeoutAfter(10000)
                       .SetSmallIcon(2131165327)
                       .SetContentText("harvests and site visits when you get a signal.")
                       .Build();
                    StartForeground(86567306, notification);
                }

            }

        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (!checking)
            {
                checking = true;
                CheckAvailable();
            }
            // NotSticky: if the system kills the service, it is not restarted until started again.
            return StartCommandResult.NotSticky;

        }

        private static DateTime lastSyncTime;

        /// <summary>
        /// Each pass waits 60 s and ends with StopSelf when the badge total is 0 or less. It sends
        /// again once more than a minute has passed since the last sync.
        /// </summary>
        private async void CheckAvailable()
        {
            lastSyncTime = DateTime.Now;
            while (true)
            {
                await Task.Delay(60000);  // 1 min

                if (ConsoleFramework.Instance.CountBadgeTotal() <= 0)
                {
                    startedClassId = 0;
                    StopSelf();
                    break;
                }
                // Example: lastSyncTime at t=0, the delay ends near t=60.01 s; t=60 s is earlier,
                // so the sends run on that pass. Slow sends push the next check back, since the
                // delay starts only after they finish.
                if (lastSyncTime.AddMinutes(1) < DateTime.Now)
                {
                  await  SyncUtil.OfflineEntrySend();
                  await  SyncUtil.OfflineSiteVisitSend();
                    lastSyncTime = DateTime.Now;

                }
            }

        }
    }
}
