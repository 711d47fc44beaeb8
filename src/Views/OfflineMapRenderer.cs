/*
 * Renderer that backs each Xamarin.Forms OfflineMapView with the native OfflineMap view. The
 * control is built only when none exists yet, so a renderer reused for a new element keeps its
 * first OfflineMap and the package that view opened.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using DALRENEX.Views;
using DALRENEX.Droid.Views;
using DALRENEX.Models;
using DALRENEX.Services;
using DALRENEX.Views.PlatformSpecificViewElements;
using Esri.ArcGISRuntime.Mapping;
using Android.Content;

[assembly: ExportRenderer(typeof(OfflineMapView), typeof(OfflineMapRenderer))]
namespace DALRENEX.Droid.Views
{
    public class OfflineMapRenderer : ViewRenderer<OfflineMapView,OfflineMap>
    {
        Context _context;
        OfflineMap offlineMap;
        public OfflineMapRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<OfflineMapView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                offlineMap = new OfflineMap(this.Context);
                SetNativeControl(offlineMap);
            }
        }

    }  
}
