/*
 * Checks the launched app. The main page is a MasterDetail whose Detail is App.NavigationPage, the
 * activity's content view is CustomMasterDetailPageRenderer, and the toolbar's menu button is
 * labelled "Menu".
 */
using AndroidX.AppCompat.Widget;
using DALRENEX.Droid;
using DALRENEX.Views;
using Xamarin.Forms;
using Xunit;

namespace DALRENEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheMainPageWithItsMenuButtonLabelled()
        {
            var activity = Device.Start();

            Assert.IsType<MasterDetail>(Application.Current.MainPage);
            Assert.Same(App.NavigationPage, ((MasterDetail)Application.Current.MainPage).Detail);
            Assert.IsType<CustomMasterDetailPageRenderer>(activity.ContentView);
            var toolbar = activity.FindViewById<Toolbar>(Resource.Id.toolbar);
            // The button is reached through the navigation icon's Callback.
            Assert.Equal("Menu", ((Android.Widget.ImageButton)toolbar.NavigationIcon.Callback).ContentDescription);
        }
    }
}
