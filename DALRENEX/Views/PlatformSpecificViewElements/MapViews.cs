/*
 * Empty view types for the turkey, unit-based and offline maps.
 */
using Xamarin.Forms;

namespace DALRENEX.Views.PlatformSpecificViewElements
{
    public class TurkeyMapView : View { }

    public class UnitBasedMapView : View { }

    public class OfflineMapView : View { }
}
