using DALRENEX.Models;
using DALRENEX.Views.PlatformSpecificViewElements;
using Xamarin.Forms;

namespace DALRENEX.Views.OnSitePages
{
    public class OfflineMapPage : ContentPage
    {
        /// <summary>
        /// The map unit whose downloaded package is shown.
        /// </summary>
        public static MapUnit mapUnit;

        public OfflineMapPage()
        {
            Content = new OfflineMapView();
        }
    }
}
