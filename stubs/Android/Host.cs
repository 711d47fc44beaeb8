// Stand-in for the Android device and OS that run the app: its storage folder, screen, settings
// (TalkBack, network, SDK level), the dialogs on screen, the started activities and services.
// The host program (example/, tests/) powers it on and launches the app's main activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public static class Host
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static int startIds;

        public static string Root { get; private set; }
        public static bool TalkBack { get; set; }
        public static bool Online { get; set; }
        public static int SdkLevel { get; set; }
        public static List<AlertDialog> Screen { get; } = new List<AlertDialog>();
        public static List<Intent> StartedActivities { get; } = new List<Intent>();
        public static NotificationManager Notifications { get; private set; }
        public static Dictionary<Type, Service> RunningServices { get; } = new Dictionary<Type, Service>();
        public static Assembly App { get; private set; }
        public static XDocument Manifest { get; private set; }
        public static string PackageName => Manifest.Root.Attribute("package").Value;
        public static string ExternalStorage => Path.Combine(Root, "sdcard");

        /// <summary>
        /// Starts a fresh device whose storage lives in root.
        /// </summary>
        public static void PowerOn(string root)
        {
            Root = root;
            TalkBack = false;
            Online = true;
            SdkLevel = 29;
            Screen.Clear();
            StartedActivities.Clear();
            RunningServices.Clear();
            Notifications = new NotificationManager();
        }

        /// <summary>
        /// Launches the app's main launcher activity, as tapping its icon does. The app's files
        /// folder becomes the personal folder, as on Android.
        /// </summary>
        public static Activity Launch(Assembly app)
        {
            App = app;
            Manifest = XDocument.Load(AppFile("Properties", "AndroidManifest.xml"));
            string home = Path.Combine(Root, "data", PackageName, "files");
            Directory.CreateDirectory(home);
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            Application.Context = new Application();
            var type = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            activity.OnStart();
            return activity;
        }

        internal static string AppFile(params string[] parts)
        {
            return Path.Combine(Path.GetDirectoryName(App.Location), Path.Combine(parts));
        }

        /// <summary>
        /// The app's resource file of that kind (raw, xml) and name, whatever its extension.
        /// </summary>
        internal static string ResourceFile(string kind, string name)
        {
            return Directory.GetFiles(AppFile("Resources", kind), name + ".*").Single();
        }

        /// <summary>
        /// The fields of the app's generated Resource class of that kind (Id, Raw, ...).
        /// </summary>
        internal static FieldInfo[] ResourceFields(string kind)
        {
            return App.GetTypes().Single(t => t.Name == kind && t.DeclaringType?.Name == "Resource").GetFields();
        }

        internal static void StartService(Intent intent)
        {
            if (!RunningServices.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component);
                RunningServices[intent.Component] = service;
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, ++startIds);
        }
    }
}
