/*
 * Tests the Android services behind the DependencyService interfaces. Sharing writes the images to
 * external Pictures and starts a chooser whose inner send intent lists their file-provider content
 * URIs. Notifications replace one another under a single id while each call also shows a dialog.
 * Analytics events and the user id reach the FirebaseAnalytics instance. The tests also cover
 * Crashlytics collection and the forced crash, and reading the language from the current culture.
 * Each test powers on a fresh host with Device.Start, and the asserts read what the host recorded:
 * started activities, posted notifications and screen dialogs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android;
using Android.Content;
using DALRENEX.Droid;
using DALRENEX.Services;
using DALRENEX.Util;
using Xamarin.Forms;
using Xunit;
using Analytics = Firebase.Analytics.FirebaseAnalytics;

namespace DALRENEX.Tests
{
    public class PlatformServiceTests
    {
        /// <summary>
        /// Unwraps a chooser: its action must be ActionChooser and its ExtraIntent a send intent of
        /// type image/png. The stream URIs of that send intent are returned as strings.
        /// </summary>
        static string[] SharedUris(Intent chooser)
        {
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal("image/png", send.Type);
            return send.GetParcelableArrayListExtra(Intent.ExtraStream).Select(u => u.ToString()).ToArray();
        }

        [Fact]
        public void ShareWritesThePicturesAndStartsAChooserWithTheirContentUris()
        {
            Device.Start();
            var share = DependencyService.Get<IShare>();
            string pictures = Path.Combine(Host.ExternalStorage, "Pictures");
            const string provider = "content://com.dalrenex.app.fileprovider/external_files/Pictures/";

            // The two images are written in order as image1.png and image2.png. The wait is needed
            // because the chooser starts asynchronously.
            share.Show(new byte[] { 1, 2 }, new byte[] { 3 });
            Device.Until(() => Host.StartedActivities.Count == 1);
            Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(Path.Combine(pictures, "image2.png")));
            Assert.Equal(new[] { provider + "image1.png", provider + "image2.png" }, SharedUris(Host.StartedActivities[0]));
            // The chooser is expected to start with both ClearTop and NewTask flags.
            Assert.Equal(ActivityFlags.ClearTop | ActivityFlags.NewTask, Host.StartedActivities[0].Flags);

            // File names restart at 1 on each call, so this one overwrites image1.png and shares a
            // single URI.
            share.Show(new byte[] { 4 });
            Device.Until(() => Host.StartedActivities.Count == 2);
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(pictures, "image1.png")));
            Assert.Equal(new[] { provider + "image1.png" }, SharedUris(Host.StartedActivities[1]));
        }

        [Fact]
        public void NotificationReplacesThePreviousOneAndShowsItsDialog()
        {
            var activity = Device.Start();

            AndroidUtils.ShowNotification(activity, "Harvest saved", "It will be sent later.");
            // The one-argument call gives an empty title.
            AndroidUtils.ShowNotification(activity, "Sent.");

            // Both calls post under id 1001, so only the second notification remains. Each call
            // still adds a dialog, and the first dialog is shown on the activity.
            var notification = Host.Notifications.Posted.Single();
            Assert.Equal(1001, notification.Key);
            Assert.Equal("", notification.Value.ContentTitle);
            Assert.Equal("Sent.", notification.Value.ContentText);
            Assert.Equal(new[] { "Harvest saved", "" }, Host.Screen.Select(d => d.Title));
            Assert.Equal("It will be sent later.", Host.Screen[0].Message);
            Assert.Same(activity, Host.Screen[0].Context);
        }

        [Fact]
        public void AnalyticsLogsEventsAndTheUserId()
        {
            var activity = Device.Start();
            var analytics = DependencyService.Get<IFirebaseAnalytics>();
            var firebase = Analytics.GetInstance(activity);

            analytics.SendEvent("harvest_saved", "species", "101");
            analytics.SendEvent("app_opened");
            analytics.SetUserId("hunter-7");

            // Only the last two events are checked, so anything logged earlier does not matter.
            var events = firebase.Events.TakeLast(2).ToArray();
            Assert.Equal("harvest_saved", events[0].Key);
            Assert.Equal("101", events[0].Value.GetString("species"));
            Assert.Equal("app_opened", events[1].Key);
            // An event sent without a parameter carries no bundle at all, not an empty one.
            Assert.Null(events[1].Value);
            Assert.Equal("hunter-7", firebase.UserId);
            // A null parameter name must throw.
            Assert.Throws<ArgumentNullException>(() => analytics.SendEvent("harvest_saved", null, "101"));
        }

        [Fact]
        public void CrashReportingTurnsCollectionOnAndForcesACrash()
        {
            Device.Start();
            var crashReporting = DependencyService.Get<ICrashReporting>();

            // Both setup calls are expected to return false even though collection ends up
            // enabled.
            Assert.False(crashReporting.CrashReportingInit());
            Assert.False(crashReporting.CrashReportingMisc());
            Assert.True(Firebase.Crashlytics.FirebaseCrashlytics.Instance.CollectionEnabled);
            Assert.Throws<ApplicationException>(() => crashReporting.ForceCrash());
        }

        [Fact]
        public void LanguageIsTheCurrentCulturesTwoLetterCode()
        {
            Device.Start();
            var culture = CultureInfo.CurrentCulture;
            // Switched to es-MX and restored in finally, so later tests do not inherit the
            // culture. "es-MX" must give "es".
            CultureInfo.CurrentCulture = new CultureInfo("es-MX");
            try
            {
                Assert.Equal("es", DependencyService.Get<ILocalize>().GetCurrentLanguage());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
