/*
 * Posts a notification with default sound and vibration, then shows the same title and text in an
 * alert dialog over the foreground activity. Both ShowNotification overloads reach the
 * three-argument one, which builds the notification, adds a channel on Android 8.0 and later,
 * posts it and then calls DialogNotify.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Plugin.CurrentActivity;

namespace DALRENEX.Droid
{
    public class AndroidUtils
    {
        /// <summary>
        /// Every call posts under this one id, so a new notification replaces the previous one
        /// instead of stacking.
        /// </summary>
        private static int NOTIFICATION_ID = 1001;
        public static void ShowNotification(Context context,
            string contentTitle, string contentText)
        {
            Log.Debug("AndroidUtils", "ShowNotification - title: {0}, text: {1}",
                contentTitle, contentText);

            Notification.Builder builder = new Notification.Builder(context)
                .SetContentTitle(contentTitle)
                .SetContentText(contentText)
                .SetSmallIcon(2131165327)
                .SetDefaults(NotificationDefaults.Sound |
                    NotificationDefaults.Vibrate)
                .SetSound(RingtoneManager.GetDefaultUri(
                    RingtoneType.Notification));

            NotificationManager notificationManager =
                (NotificationManager)context.GetSystemService(
                    Context.NotificationService);

            // From Android 8.0 (API 26) a notification that names no existing channel is dropped.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string NOTIFICATION_CHANNEL_ID = "hunt_harvest_notification";
                // The channel is created on every call; creating it again with the same id does
                // not add a second channel.
                notificationManager.CreateNotificationChannel(new NotificationChannel(NOTIFICATION_CHANNEL_ID,
                    "Hunt Harvest", NotificationImportance.Default));
                builder.SetChannelId(NOTIFICATION_CHANNEL_ID);
            }

            notificationManager.Notify(NOTIFICATION_ID, builder.Build());

            DialogNotify(contentTitle, contentText);
        }

        public static void ShowNotification(Context context, string contentText)
        {
            ShowNotification(context, "", contentText);
        }

        protected static void DialogNotify(string title, string message)
        {
            // A dialog needs an activity window, so it uses the foreground activity from
            // CrossCurrentActivity rather than the caller's context.
            AlertDialog.Builder dlgAlert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            AlertDialog alert = dlgAlert.Create();
            alert.SetTitle(title);
            alert.SetButton("Ok", (a, b) => { alert.Dismiss(); });
            alert.SetMessage(message);
            alert.Show();
        }
    }
}
