using DALRENEX.Services;
using DALRENEX.Views;
using Xamarin.Forms;

namespace DALRENEX
{
    public class App : Application
    {
        /// <summary>
        /// The Detail of the main page; every screen is pushed onto it.
        /// </summary>
        public static NavigationPage NavigationPage { get; set; }

        public App()
        {
            NavigationPage = new NavigationPage(new ContentPage { Title = "DALRENEX" });
            MainPage = new MasterDetail();
        }

        protected override void OnStart()
        {
            // Unsubmitted harvests or site visits are resent in the background.
            if (ConsoleFramework.Instance.CountBadgeTotal() > 0)
            {
                DependencyService.Get<IBackgroundService>().StartBackgroundTasks();
            }
        }
    }
}
