// Stand-ins for Firebase Analytics and Crashlytics: they keep the logged events with their
// parameters, the user id and the collection flag instead of sending them.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public List<KeyValuePair<string, Bundle>> Events { get; } = new List<KeyValuePair<string, Bundle>>();
        public string UserId { get; private set; }

        public void LogEvent(string name, Bundle parameters) => Events.Add(new KeyValuePair<string, Bundle>(name, parameters));

        public void SetUserId(string id) => UserId = id;
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public bool CollectionEnabled { get; private set; }

        public void SetCrashlyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
    }
}
