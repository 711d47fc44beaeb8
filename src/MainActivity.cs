/*
 * The Android entry activity initializes Forms and the current-activity and dialog plugins, then
 * registers the platform service classes with DependencyService before loading the shared App.
 */
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using DALRENEX.Droid.Data;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DALRENEX.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            UserDialogs.Init(this);

            // Localize_Android and SQLite_Android register themselves through [assembly: Dependency].
            DependencyService.Register<BackgroundService>();
            DependencyService.Register<CrashReporting>();
            DependencyService.Register<FirebaseAnalytics>();
            DependencyService.Register<IShareService>();

            // The registrations come first because App later fetches IBackgroundService and the
            // SQLite connection through DependencyService.
            LoadApplication(new App());
        }
    }
}
