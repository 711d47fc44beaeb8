/*
 * Lets the user tap a topographic ArcGIS map to pick a harvest location, stores it as WGS84
 * latitude and longitude on the current harvest, and moves on to the next survey page when
 * Continue is pressed. CoordinateMap stacks a vertical layout holding the map under an absolute
 * layout holding the Continue button. Each time the view becomes visible it checks location
 * permission and loads the map. If that fails, it shows a connection alert and navigates onward
 * without a location. The tap handler sets _projectedLocation, which the Continue handler reads.
 * Two renderers supply the native controls for TurkeyMapView and UnitBasedMapView.
 */
using System;
using System.Drawing;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;

using Acr.UserDialogs;

using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI.Controls;

using DALRENEX.Models;
using DALRENEX.Services;
using DALRENEX.Views;

using GeometryEngine = Esri.ArcGISRuntime.Geometry.GeometryEngine;
using MapView = Esri.ArcGISRuntime.UI.Controls.MapView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DALRENEX.Views.PlatformSpecificViewElements.TurkeyMapView), typeof(DALRENEX.Droid.Views.CoordinateMapRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(DALRENEX.Views.PlatformSpecificViewElements.UnitBasedMapView), typeof(DALRENEX.Droid.Views.UnitBasedMapRenderer))]
namespace DALRENEX.Droid.Views
{
    public class CoordinateMap : ViewGroup
    {
        private MapView _myMapView;
        private View view;
        private LinearLayout layout;
        private AbsoluteLayout layout2;
        private Context _context;
        private CoordinateMap turkeyMap;
        private MapPoint _projectedLocation;
        private MapPoint center;
        /// <summary>
        /// Taken from ConsoleFramework.CurrentHarvest once, at construction, so the coordinates
        /// written on Continue go to that object even if the current harvest changes later.
        /// </summary>
        private Harvest harvest;
        /// <summary>
        /// Construction time, used only as the reference point in the timing output.
        /// </summary>
        private DateTime start;
        private DateTime finish;
        private TextView timeLabel1;
        private TextView timeLabel2;
        private TextView timeLabel3;
        private TextView timeLabel4;
        /// <summary>
        /// Never set here, so it stays false and the time labels are not attached to the layout.
        /// </summary>
        private bool timeLogging;
        private Button continueButton;

        public CoordinateMap(Context context) : base(context)
        {
            _context = context;
            // Reading the harvest here rather than on Continue ties this map instance to the
            // harvest that was current when the view was built.
            harvest = ConsoleFramework.CurrentHarvest;
            start = DateTime.Now;

            _myMapView = new MapView();
            _myMapView.Map = new Esri.ArcGISRuntime.Mapping.Map(Esri.ArcGISRuntime.Mapping.Basemap.CreateTopographic());
            // Every tap goes through OnMapViewTapped, which records the selected point and shows a
            // callout.
            _myMapView.GeoViewTapped += OnMapViewTapped;

            layout = new LinearLayout(_context);
            layout.Orientation = Orientation.Vertical;
            layout2 = new AbsoluteLayout(_context);

            timeLabel1 = new TextView(_context);
            timeLabel2 = new TextView(_context);
            timeLabel3 = new TextView(_context);
            timeLabel4 = new TextView(_context);
            // The labels are created even when they are not shown, so the later Text assignments
            // never hit null.
            if (timeLogging)
            {
                layout.AddView(timeLabel1);
                layout.AddView(timeLabel2);
                layout.AddView(timeLabel3);
                layout.AddView(timeLabel4);
            }
            timeLabel1.Text = "Start: s" + start.Second + " ms" + start.Millisecond;

            // The map is added after any labels, so in the vertical layout it sits below them.
            layout.AddView(_myMapView);

            continueButton = new Button(_context);
            continueButton.Text = "Continue";
            continueButton.Click += OnContinueButtonClicked;
            // The button goes in an AbsoluteLayout so that OnLayout can place it with SetY,
            // floating over the map.
            layout2.AddView(continueButton);

            AddView(layout);
            // layout2 is added after layout, so the button layer is drawn on top of the map.
            AddView(layout2);
        }

        /// <summary>
        /// Fires for visibility changes of this view and its ancestors, and only acts when this
        /// view itself becomes Visible. The load and the prompt therefore repeat each time the view
        /// is shown again.
        /// </summary>
        protected override async void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            if (visibility.Equals(ViewStates.Visible) && changedView.Equals(this))
            {
                var activity = _context as Activity;
                // The loading indicator is hidden on both the failure path and the success path
                // below.
                UserDialogs.Instance.ShowLoading(ResourcesString.MapLoading);
                try
                {
                    var _permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                    if (_permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        // The result of the request is not inspected; map loading goes ahead
                        // whatever the user chose.
                        await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                    }

                    // Any exception from the permission calls or from loading the map lands in the
                    // catch block.
                    await _myMapView.Map.LoadAsync();
                }
                catch (Exception)
                {
                    AccessibilityManager errAm = (AccessibilityManager)Context.GetSystemService(Context.AccessibilityService);

                    // The alert is shown only when neither accessibility nor touch exploration is
                    // enabled.
                    if (!errAm.IsEnabled && !errAm.IsTouchExplorationEnabled)
                    {
                        AlertDialog erralert = new AlertDialog.Builder(activity).Create();
                        erralert.SetMessage(ResourcesString.ConnectionProblems + ResourcesString.ComeBackLater);
                        erralert.SetTitle(ResourcesString.NoConnection);
                        erralert.SetButton(CoordinateMapPage.GetOK(), (c, ev) =>
                        {
                            erralert.Dismiss();
                        });

                        erralert.Show();
                    }


                    // Without a map, the flow skips location selection. A harvest whose Submitted
                    // is "b" goes to the summary, and the rest go by type. If no type matches, no
                    // page is pushed. The type checks read ConsoleFramework.CurrentHarvest, not
                    // the harvest field.
                    if (harvest.Submitted != null && harvest.Submitted.Equals("b"))
                    {
                        App.NavigationPage.Navigation.PushAsync(new SummaryPage());
                    }
                    else if (ConsoleFramework.CurrentHarvest.IsTurkey())
                    {
                        App.NavigationPage.Navigation.PushAsync(new TurkeySurveyPageOne());
                    }
                    else if (ConsoleFramework.CurrentHarvest.IsSmallGame())
                    {
                        App.NavigationPage.Navigation.PushAsync(new GeneralHuntingSurveyPage());
                    }
                    else if (ConsoleFramework.CurrentHarvest.IsBigGame())
                    {
                        App.NavigationPage.Navigation.PushAsync(new BigGameSurveyPage());
                    }

                    UserDialogs.Instance.HideLoading();
                    // Returning here skips the viewpoint and the select-location prompt.
                    return;
                }


                finish = DateTime.Now;
                Console.WriteLine();
                // Only the seconds and milliseconds fields are printed, not elapsed time. For
                // example, a start at :12.250 and a finish at :14.100 print "Start: s12 ms250
                // stop: 14 ms100".
                Console.WriteLine("Start: s" + start.Second + " ms" + start.Millisecond + "    stop: " + finish.Second + " ms" + finish.Millisecond);
                timeLabel3.Text = "Stop: s" + finish.Second + " ms" + finish.Millisecond;
                // center is not assigned in this class, so the map keeps its default viewpoint
                // unless center is set; 500000 is the scale used when it is.
                if (center != null)
                {
                    var viewPoint = new Esri.ArcGISRuntime.Mapping.Viewpoint(center, 500000);
                    _myMapView.SetViewpoint(viewPoint);
                }
                UserDialogs.Instance.HideLoading();

                AccessibilityManager am = (AccessibilityManager)Context.GetSystemService(Context.AccessibilityService);

                // On success the user is told to tap a location, under the same accessibility
                // condition as the error alert.
                if (!am.IsEnabled && !am.IsTouchExplorationEnabled)
                {
                    AlertDialog alert = new AlertDialog.Builder(activity).Create();
                    alert.SetMessage(CoordinateMapPage.GetSelectLocationText());
                    alert.SetButton(CoordinateMapPage.GetOK(), (c, ev) =>
                    {
                        alert.Dismiss();
                    });

                    alert.Show();
                }
                finish = DateTime.Now;
                Console.WriteLine();
                Console.WriteLine("Start: s" + start.Second + " ms" + start.Millisecond + "    stop: " + finish.Second + " ms" + finish.Millisecond);
                // This second timestamp is taken after the prompt is shown, so it also covers the
                // dialog setup.
                timeLabel4.Text = "Stop: s" + finish.Second + " ms" + finish.Millisecond;
            }
        }


        private void StopThis()
        {
        }


        /// <summary>
        /// Both layers get exact specs for the full bounds and are laid out at the same origin, so
        /// they overlap completely.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int specWidth = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            int specHeight = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);
            layout.Measure(specWidth, specHeight);
            layout.Layout(0, 0, r - l, b - t);
            layout2.Measure(specWidth, specHeight);
            layout2.Layout(0, 0, r - l, b - t);

            // For a 1080×1920 view, the button sits at y=1722 with width 1020.
            continueButton.SetY(b - t - 198);
            continueButton.SetWidth(r - l - 60);
        }
        private void OnContinueButtonClicked(object sender, EventArgs e)
        {
            // Presses are ignored until the map has loaded, which also covers the failed-load
            // case.
            if (!_myMapView.Map.LoadStatus.Equals(Esri.ArcGISRuntime.LoadStatus.Loaded))
            {
                return;
            }

            UserDialogs.Instance.HideLoading();
            Console.WriteLine("Contineue clicked");
            // A location must have been tapped first; otherwise the user gets a reminder and stays
            // on the map.
            if (_projectedLocation != null)
            {
                // After projection to WGS84, Y holds latitude and X holds longitude, in degrees.
                harvest.Latitude = _projectedLocation.Y;
                harvest.Longitude = _projectedLocation.X;
                // Same branch order as the failed-load path: a submitted value of "b" goes to the
                // summary, then turkey, small game and big game.
                if (harvest.Submitted != null && harvest.Submitted.Equals("b"))
                {
                    App.NavigationPage.Navigation.PushAsync(new SummaryPage());
                }
                else if (harvest.IsTurkey())
                {
                    Console.WriteLine("Moving off map");
                    App.NavigationPage.Navigation.PushAsync(new TurkeySurveyPageOne());
                }
                else if (harvest.IsSmallGame())
                {
                    App.NavigationPage.Navigation.PushAsync(new GeneralHuntingSurveyPage());
                }
                else if (harvest.IsBigGame())
                {
                    App.NavigationPage.Navigation.PushAsync(new BigGameSurveyPage());
                }
            }
            else
            {
                AccessibilityManager am = (AccessibilityManager)base.Context.GetSystemService(Context.AccessibilityService);

                if (!am.IsEnabled && !am.IsTouchExplorationEnabled)
                {
                    AlertDialog alert = new AlertDialog.Builder(_context as Activity).Create();
                    alert.SetMessage(CoordinateMapPage.GetNoChosenText());
                    alert.SetButton(CoordinateMapPage.GetOK(), (c, ev) =>
                    {
                        alert.Dismiss();
                    });

                    alert.Show();
                }
            }
        }

        private void OnMapViewTapped(System.Object sender, Esri.ArcGISRuntime.UI.Controls.GeoViewInputEventArgs args)
        {
            // Adapts the ArcGIS event signature to the handler that takes only the tapped point.
            MyMapView_GeoViewTapped(args.Location);
        }
        private void MyMapView_GeoViewTapped(Esri.ArcGISRuntime.Geometry.MapPoint mapLocation)
        {
            // The tap arrives in the map's spatial reference; projecting it to WGS84 gives
            // degrees. Each tap overwrites the previous one, so the last tap wins.
            _projectedLocation = (MapPoint)GeometryEngine.Project(mapLocation, SpatialReferences.Wgs84);
            // F3 rounds to three decimals, so 39.92077 is shown as 39.921.
            string message = String.Format(CoordinateMapPage.GetLatText() + " {0:F3} " + CoordinateMapPage.GetLongText() + "{1:F3}", _projectedLocation.Y, _projectedLocation.X);
            Console.WriteLine("my map : " + _myMapView.Map.ToJson());
            Esri.ArcGISRuntime.UI.CalloutDefinition callout = new Esri.ArcGISRuntime.UI.CalloutDefinition(CoordinateMapPage.GetHarvestLocationText(), message);


            Esri.ArcGISRuntime.UI.CalloutStyle calloutStyle = new Esri.ArcGISRuntime.UI.CalloutStyle();
            calloutStyle.BorderColor = System.Drawing.Color.Black;
            calloutStyle.BorderWidth = 0.33;
            // A new style is built and assigned on every tap.
            _myMapView.CalloutStyle = calloutStyle;

            // The callout is anchored at the original map-space point, not at the projected copy.
            _myMapView.ShowCalloutAt(mapLocation, callout);
        }
    }

    /// <summary>
    /// Builds one CoordinateMap as the native control for a TurkeyMapView.
    /// </summary>
    public class CoordinateMapRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<DALRENEX.Views.PlatformSpecificViewElements.TurkeyMapView, CoordinateMap>
    {
        private Context _context;
        private CoordinateMap turkeyMap;

        public CoordinateMapRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<DALRENEX.Views.PlatformSpecificViewElements.TurkeyMapView> e)
        {
            base.OnElementChanged(e);

            // The control is created only on the first element change; later changes keep the
            // existing map and its state.
            if (Control == null)
            {
                turkeyMap = new CoordinateMap(Context);

                SetNativeControl(turkeyMap);
            }
        }
    }
    /// <summary>
    /// Same pattern as above, creating a UnitBasedMap for each UnitBasedMapView.
    /// </summary>
    public class UnitBasedMapRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<DALRENEX.Views.PlatformSpecificViewElements.UnitBasedMapView, UnitBasedMap>
    {
        private Context _context;
        private UnitBasedMap unitBasedMap;

        public UnitBasedMapRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<DALRENEX.Views.PlatformSpecificViewElements.UnitBasedMapView> e)
        {
            base.OnElementChanged(e);

            // Like the other renderer, this creates the native control once and reuses it
            // afterwards.
            if (Control == null)
            {
                unitBasedMap = new UnitBasedMap(Context);

                SetNativeControl(unitBasedMap);
            }
        }
    }
}
