/*
 * Forwards analytics events and the user id to Firebase Analytics; every SendEvent overload ends
 * in the dictionary one, which copies each parameter into a Bundle as a string.
 */
using Firebase.Analytics;
using Android.OS;
using System.Collections.Generic;

namespace DALRENEX.Droid
{
    public class FirebaseAnalytics : IFirebaseAnalytics
    {
        public void SendEvent(string eventId)
        {
            this.SendEvent(eventId, null);
        }

        public void SendEvent(string eventId, string paramName, string value)
        {
            Dictionary<string, string> eventParameters = new Dictionary<string, string>();
            // Dictionary.Add throws on a null paramName, so this overload needs a key.
            eventParameters.Add(paramName, value);
            this.SendEvent(eventId, eventParameters);
        }

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The instance is fetched on each call from the Xamarin.Forms context.
            Firebase.Analytics.FirebaseAnalytics instance = Firebase.Analytics.FirebaseAnalytics.GetInstance(Xamarin.Forms.Forms.Context);
            if (parameters == null)
            {
                // With no parameters the event is logged with a null bundle instead of an empty
                // one.
                instance.LogEvent(eventId, null);
            }
            else 
            {
                Bundle bundle = new Bundle();
                foreach (KeyValuePair<string, string> parameter in parameters)
                    bundle.PutString(parameter.Key, parameter.Value);
                instance.LogEvent(eventId, bundle);
            }
        }

        public void SetUserId(string userId)
        {
            Firebase.Analytics.FirebaseAnalytics.GetInstance(Xamarin.Forms.Forms.Context).SetUserId(userId);
        }
    }
}
