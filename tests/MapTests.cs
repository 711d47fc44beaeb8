/*
 * Tests the map pages by rendering CoordinateMapPage or OfflineMapPage through the platform's
 * registered renderers. The type of CurrentHarvest decides which renderer must appear: a plain
 * Harvest gets CoordinateMapRenderer and a BigGameHarvest gets UnitBasedMapRenderer. Taps go to
 * the MapView found in the rendered tree, and Continue is the first Button found there. Each test
 * then checks the callout text, the highlight graphics, the values written into the harvest and
 * the page App.NavigationPage moves to. Dialogs are read from Host.Screen, and failures are
 * provoked by going offline, pointing at a missing file or writing a damaged package.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Views;
using Button = Android.Widget.Button;
using DALRENEX.Droid.Views;
using DALRENEX.Models;
using DALRENEX.Services;
using DALRENEX.Views;
using DALRENEX.Views.OnSitePages;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DALRENEX.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Local JSON of management units, loaded through a file URI so the unit maps need no
        /// network.
        /// </summary>
        static readonly string unitMapFile = Path.Combine(AppContext.BaseDirectory, "Data", "managementunits.json");
        // Web Mercator taps at 38.5 N and 98.25 W (unit 7), 97.5 W (unit 8) and 96.5 W (no unit).
        static readonly MapPoint inUnit7 = new MapPoint(-10937139.97, 4650301.84, SpatialReferences.WebMercator);
        static readonly MapPoint inUnit8 = new MapPoint(-10853650.35, 4650301.84, SpatialReferences.WebMercator);
        static readonly MapPoint outside = new MapPoint(-10742330.86, 4650301.84, SpatialReferences.WebMercator);

        /// <summary>
        /// Renders the page's map as the platform does, through its ExportRenderer registration,
        /// and makes the map control visible.
        /// </summary>
        static ViewGroup Show<TRenderer>(ContentPage page, Activity activity)
        {
            var renderer = Platform.CreateRendererWithContext(page.Content, activity);
            // Fails the test if the registration maps the page content to a different renderer.
            Assert.IsType<TRenderer>(renderer);
            // The map control is taken to be the first child of the renderer's view; the MapView
            // and Button are then searched for inside it.
            var map = (ViewGroup)((ViewGroup)renderer.View).GetChildAt(0);
            map.Visibility = ViewStates.Visible;
            return map;
        }

        /// <summary>
        /// The harvest and map address are set after Device.Start, so the fresh host and the page
        /// both see them.
        /// </summary>
        static Activity StartWith(Harvest harvest)
        {
            var activity = Device.Start();
            ConsoleFramework.CurrentHarvest = harvest;
            ConsoleFramework.ManagementUnitMapAddress = new Uri(unitMapFile).AbsoluteUri;
            return activity;
        }

        [Fact]
        public void HarvestMapTapShowsLatLongAndContinueStoresItAndMovesOn()
        {
            var harvest = new Harvest { SpeciesId = 1 };
            var activity = StartWith(harvest);
            var map = Show<CoordinateMapRenderer>(new CoordinateMapPage(), activity);
            // Opening the map shows exactly one dialog, carrying the select-location text.
            Assert.Equal(CoordinateMapPage.GetSelectLocationText(), Host.Screen.Single().Message);

            var mapView = Device.Find<MapView>(map);
            mapView.Tap(inUnit7);
            // Coordinates appear with three decimals, so 38.5 becomes "38.500", and there is no
            // space after "Longitude:".
            Assert.Equal("Latitude: 38.500 Longitude:-98.250", mapView.Callout.DetailText);
            Device.Find<Button>(map).PerformClick();

            // Compared to six places because the tap point is converted from Web Mercator back to
            // degrees.
            Assert.Equal(38.5, harvest.Latitude, 6);
            Assert.Equal(-98.25, harvest.Longitude, 6);
            Assert.IsType<TurkeySurveyPageOne>(App.NavigationPage.CurrentPage);
        }

        [Fact]
        public void HarvestMapContinueWithoutATapAsksForOne()
        {
            var activity = StartWith(new Harvest { SpeciesId = 1 });
            var map = Show<CoordinateMapRenderer>(new CoordinateMapPage(), activity);

            Device.Find<Button>(map).PerformClick();

            // Without a tap, Continue adds a dialog with the no-chosen text and the app stays on
            // the page titled "DALRENEX".
            Assert.Equal(CoordinateMapPage.GetNoChosenText(), Host.Screen.Last().Message);
            Assert.Equal("DALRENEX", App.NavigationPage.CurrentPage.Title);
        }

        [Fact]
        public void MapsThatFailToLoadAlertAndMoveOn()
        {
            // Offline, the coordinate map shows a single NoConnection alert and moves on to
            // SummaryPage, and the loading indicator must be hidden again.
            var activity = StartWith(new Harvest { SpeciesId = 1, Submitted = "b" });
            Host.Online = false;
            Show<CoordinateMapRenderer>(new CoordinateMapPage(), activity);
            Assert.Equal(ResourcesString.NoConnection, Host.Screen.Single().Title);
            Assert.IsType<SummaryPage>(App.NavigationPage.CurrentPage);
            Assert.False(UserDialogs.Instance.IsLoading);

            activity = StartWith(new BigGameHarvest { SpeciesId = 114 });
            // The same failure path for the unit map, here caused by a file URI that does not
            // exist.
            ConsoleFramework.ManagementUnitMapAddress = new Uri(unitMapFile + ".missing").AbsoluteUri;
            Show<UnitBasedMapRenderer>(new CoordinateMapPage(), activity);
            // Waited for because the unit map loads asynchronously before it gives up and
            // navigates.
            Device.Until(() => App.NavigationPage.CurrentPage is BigGameSurveyPage);
            Assert.Equal(ResourcesString.NoConnection, Host.Screen.Single().Title);
            Assert.False(UserDialogs.Instance.IsLoading);
        }

        [Fact]
        public void UnitMapTapHighlightsTheUnitAndContinueSetsIt()
        {
            var harvest = new BigGameHarvest { SpeciesId = 101 };
            var activity = StartWith(harvest);
            var map = Show<UnitBasedMapRenderer>(new CoordinateMapPage(), activity);
            // The select-location dialog appears only after the unit map has loaded.
            Device.Until(() => Host.Screen.Count == 1);
            Assert.StartsWith(ResourcesString.SelectLocation, Host.Screen[0].Message);
            var mapView = Device.Find<MapView>(map);

            mapView.Tap(outside);
            Assert.Equal("This is NOT in the shaded region.", mapView.Callout.DetailText);
            // A tap outside every unit adds no highlight graphic.
            Assert.Empty(mapView.GraphicsOverlays.Single().Graphics);

            mapView.Tap(inUnit8);
            Assert.Equal("Management Unit 8", mapView.Callout.DetailText);
            // A tap inside unit 8 leaves exactly one highlight graphic in the single overlay.
            Assert.Single(mapView.GraphicsOverlays.Single().Graphics);
            Device.Find<Button>(map).PerformClick();

            Assert.Equal("8", harvest.ManagementUnit);
            Assert.IsType<BigGameSurveyPage>(App.NavigationPage.CurrentPage);

            // The page stays usable after navigating. Tapping outside and pressing Continue clears
            // the unit back to null.
            mapView.Tap(outside);
            Device.Find<Button>(map).PerformClick();
            Assert.Null(harvest.ManagementUnit);
        }

        [Fact]
        public void UnitMapWithTalkBackPicksTheCountysUnitByItself()
        {
            // County 5 is placed at 38.5 N, 97.5 W, the same spot as inUnit8. With TalkBack on,
            // the map must choose unit 8 from the county alone, with no tap and no dialog, and
            // mark the location as automatic with "Y".
            var harvest = new BigGameHarvest { SpeciesId = 101, CountyId = 5 };
            var activity = StartWith(harvest);
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                conn.Insert(new CountyCode { Id = 5, Latitude = 38.5, Longitude = -97.5 });
            }
            Host.TalkBack = true;

            Show<UnitBasedMapRenderer>(new CoordinateMapPage(), activity);

            Device.Until(() => App.NavigationPage.CurrentPage is BigGameSurveyPage);
            Assert.Equal("8", harvest.ManagementUnit);
            Assert.Equal("Y", harvest.autoHarvestLocation);
            Assert.Empty(Host.Screen);
        }

        [Fact]
        public void OfflineMapOpensItsPackageOrAlertsOrDeletesADamagedOne()
        {
            var activity = Device.Start();
            OfflineMapPage.mapUnit = new MapUnit { Name = "Units 7/8" };
            // The package file name is built from the unit name; here "Units 7/8" must become
            // "Units 7 8.mmpk".
            string package = Path.Combine(ConsoleFramework.Instance.GetOfflineMapDirectory(), "Units 7 8.mmpk");

            Show<OfflineMapRenderer>(new OfflineMapPage(), activity);
            // Without a package file, the page alerts with this title.
            Assert.Equal("OFFLINE MAP NOT DOWNLOADED PLACEHOLDER", Host.Screen.Single().Title);

            Directory.CreateDirectory(Path.GetDirectoryName(package));
            // The package is written as a zip whose maps/units.mmap entry is the unit JSON. The
            // next render must load it with one operational layer and location display turned on.
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(unitMapFile, "maps/units.mmap");
            }
            var mapView = Device.Find<MapView>(Show<OfflineMapRenderer>(new OfflineMapPage(), activity));
            Device.Until(() => mapView.Map?.LoadStatus == LoadStatus.Loaded);
            Assert.Equal("Whitetail_Deer MU_20180906_shapefile_2728", mapView.Map.OperationalLayers.Single().Id);
            Assert.True(mapView.LocationDisplay.IsEnabled);

            // A damaged package must make the page go back to the "DALRENEX" page and delete the
            // file. The page is pushed first so that there is a page to go back from.
            File.WriteAllText(package, "not a package");
            App.NavigationPage.PushAsync(new OfflineMapPage());
            Show<OfflineMapRenderer>((ContentPage)App.NavigationPage.CurrentPage, activity);
            Device.Until(() => App.NavigationPage.CurrentPage.Title == "DALRENEX");
            Assert.False(File.Exists(package));
        }
    }
}
