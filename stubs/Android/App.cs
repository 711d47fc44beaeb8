// Stand-in for Android.App: activities, the application context, services, notifications and
// alert dialogs, kept on the device stand-in (Host) instead of drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public View ContentView { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart() { }

        /// <summary>
        /// Puts the view on the screen and lays it out to the screen's size.
        /// </summary>
        public void SetContentView(View view)
        {
            ContentView = view;
            // The view is laid out at once over the full 1080×1920 screen, unlike Android, which
            // lays it out on a later pass within the window.
            view.Layout(0, 0, Host.ScreenWidth, Host.ScreenHeight);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView?.FindViewById<T>(id);
        }
    }

    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public void StartForeground(int id, Notification notification)
        {
            Host.Notifications.Notify(id, notification);
        }

        public void StopSelf()
        {
            // This only drops the service from the running list; unlike Android, no destroy
            // callback runs.
            Host.RunningServices.Remove(GetType());
        }
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2 }

    public enum NotificationImportance { Default = 3 }

    public class Notification
    {
        public string ChannelId { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public NotificationDefaults Defaults { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
        public int SmallIcon { get; internal set; }
        public long TimeoutAfter { get; internal set; }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetDefaults(NotificationDefaults defaults) { notification.Defaults = defaults; return this; }
            public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    /// <summary>
    /// Keeps the posted notifications by id; posting under an id replaces the one before. As on
    /// the device, one without a small icon is refused, and from Android 8.0 one without an
    /// existing channel is dropped.
    /// </summary>
    public class NotificationManager
    {
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();
        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        public void Notify(int id, Notification notification)
        {
            if (notification.SmallIcon == 0)
            {
                throw new ArgumentException("Invalid notification (no valid small icon): " + notification.ContentTitle);
            }
            if (Host.SdkLevel >= (int)Android.OS.BuildVersionCodes.O && (notification.ChannelId == null || !Channels.ContainsKey(notification.ChannelId)))
            {
                Android.Util.Log.Error("NotificationService", "No Channel found for notification " + id);
                return;
            }
            Posted[id] = notification;
        }

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
    }

    public class AlertDialog
    {
        AlertDialog(Context context) { Context = context; }

        public Context Context { get; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string ButtonText { get; private set; }
        public EventHandler<DialogClickEventArgs> ButtonClick { get; private set; }

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            ButtonText = text;
            ButtonClick = handler;
        }

        public void Show() => Host.Screen.Add(this);
        public void Dismiss() => Host.Screen.Remove(this);

        public class Builder
        {
            readonly Context context;

            public Builder(Context context) { this.context = context; }

            public AlertDialog Create() => new AlertDialog(context);
        }
    }
}
