/*
 * Builds the harvest location page. It reads the shared current harvest and shows the unit-based
 * map for big game and the turkey map for every other species. It also supplies the page's fixed
 * English prompt texts. The summary and survey page classes declared here have no content of their
 * own.
 */
using DALRENEX.Services;
using DALRENEX.Views.PlatformSpecificViewElements;
using Xamarin.Forms;

namespace DALRENEX.Views
{
    /// <summary>
    /// Asks where the harvest was taken; big game picks its management unit on the map.
    /// </summary>
    public class CoordinateMapPage : ContentPage
    {
        public CoordinateMapPage()
        {
            Title = GetHarvestLocationText();
            // CurrentHarvest must be set before this page is built, because a null harvest throws
            // here.
            if (ConsoleFramework.CurrentHarvest.IsBigGame())
            {
                Content = new UnitBasedMapView();
            }
            else
            {
                Content = new TurkeyMapView();
            }
        }

        public static string GetOK() => "OK";
        public static string GetSelectLocationText() => "Please tap the map where you harvested your animal.";
        public static string GetNoChosenText() => "No location has been chosen. Please tap the map first.";
        public static string GetLatText() => "Latitude:";
        public static string GetLongText() => "Longitude:";
        public static string GetHarvestLocationText() => "Harvest Location";
    }

    public class SummaryPage : ContentPage { }

    public class TurkeySurveyPageOne : ContentPage { }

    public class GeneralHuntingSurveyPage : ContentPage { }

    public class BigGameSurveyPage : ContentPage { }
}
