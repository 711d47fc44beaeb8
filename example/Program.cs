// The start: does the host's (Android's) part. It powers on a device stand-in, points the harvest
// server setting at the server replacement on this machine, launches the app's main activity and
// prints what the screen then shows.
using System;
using System.IO;
using Android;
using AndroidX.AppCompat.Widget;
using DALRENEX;
using DALRENEX.Droid;
using DALRENEX.Services;
using Stubs;

using (var server = new HarvestServer())
{
    ConsoleFramework.HarvestServerAddress = server.Address;
    Host.PowerOn(Path.Combine(Path.GetTempPath(), "dalrenex-device"));
    var activity = Host.Launch(typeof(MainActivity).Assembly);

    var toolbar = activity.FindViewById<Toolbar>(Resource.Id.toolbar);
    var menuButton = (Android.Widget.ImageButton)toolbar.NavigationIcon.Callback;
    Console.WriteLine("Main page: " + Xamarin.Forms.Application.Current.MainPage.GetType().Name);
    Console.WriteLine("Detail's current page: " + App.NavigationPage.CurrentPage.Title);
    Console.WriteLine("Menu button: " + menuButton.ContentDescription);
}
