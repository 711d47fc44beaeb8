// Stand-in for Android.Content: the context with its system services and resources, and intents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views.Accessibility;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string AccessibilityService = "accessibility";

        public Context ApplicationContext => Application.Context;
        public string PackageName => Host.PackageName;
        public Res.Resources Resources { get; } = new Res.Resources();

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return Host.Notifications;
                // A new manager is made on each call, whereas Android hands back the same one.
                case AccessibilityService: return new AccessibilityManager();
                default: return null;
            }
        }

        public void StartService(Intent intent) => Host.StartService(intent);

        /// <summary>
        /// The intent is only recorded; no activity is created or started.
        /// </summary>
        public void StartActivity(Intent intent) => Host.StartedActivities.Add(intent);
    }

    public class DialogClickEventArgs : EventArgs { }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public class Intent : IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }

        public Intent(Context context, System.Type component) { Component = component; }

        public string Action { get; }
        public System.Type Component { get; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            extras[name] = value;
            return this;
        }

        public IList<IParcelable> GetParcelableArrayListExtra(string name) => extras.GetValueOrDefault(name) as IList<IParcelable>;
        public IParcelable GetParcelableExtra(string name) => extras.GetValueOrDefault(name) as IParcelable;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>
        /// Opens the app's raw resource whose generated Resource.Raw field holds this id.
        /// </summary>
        public Stream OpenRawResource(int id)
        {
            // An id with no Raw field makes Single throw InvalidOperationException, where Android
            // throws Resources.NotFoundException.
            var field = Host.ResourceFields("Raw").Single(f => (int)f.GetValue(null) == id);
            return File.OpenRead(Host.ResourceFile("raw", field.Name));
        }
    }
}
