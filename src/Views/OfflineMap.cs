/*
 * Native Android view that shows an offline map package in an ArcGIS MapView. The constructor
 * shows a loading dialog and starts OpenMap on the .mmpk file named after OfflineMapPage.mapUnit.
 * It then stacks a LinearLayout holding the map view under an AbsoluteLayout, both sized to the
 * whole view. OpenMap is async void, so construction carries on once it reaches its first await,
 * and the Map may be assigned only after the constructor has returned. OnVisibilityChanged then
 * checks location permission and loads that Map when this view becomes visible. The start and
 * finish timestamps are shared across these methods and go to the console and the timing labels.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Widget;
using Android.App;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Acr.UserDialogs;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using DALRENEX.Services;
using DALRENEX.Views;
using DALRENEX.Views.OnSitePages;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace DALRENEX.Droid.Views
{
    public class OfflineMap : ViewGroup
    {
        View view;
        LinearLayout layout;
        AbsoluteLayout layout2;

        Context _context;
        /// <summary>
        /// Created with the field so OnLayout and OpenMap can use it; its Map is assigned only when
        /// OpenMap succeeds, and OnVisibilityChanged handles the case where none was set.
        /// </summary>
        MapView _myMapView = new MapView();

        OfflineMap offlineMap;

        /// <summary>
        /// start is set when OpenMap begins opening the package; finish is taken after the package
        /// opens and again after the map loads.
        /// </summary>
        DateTime start;
        DateTime finish;

        TextView timeLabel1;
        TextView timeLabel2;
        TextView timeLabel3;
        TextView timeLabel4;

        /// <summary>
        /// When true, the four timing labels are added above the map; otherwise they are created
        /// and given text but are never put into the layout.
        /// </summary>
        Boolean timeLogging = false;


        //Reference the offline map package
        private MobileMapPackage myMapPackage;


        public OfflineMap(Context context) : base(context)
        {
            _context = context;

                UserDialogs.Instance.ShowLoading(ResourcesString.MapLoading);
                // The file name is the map unit's name with each '/' replaced by a space, so it is
                // not read as a directory separator; for example, a unit named North/East gives
                // "North East.mmpk".
                string path = Path.Combine(ConsoleFramework.Instance.GetOfflineMapDirectory(), OfflineMapPage.mapUnit.Name.Replace('/', ' ') + ".mmpk");
                OpenMap(path);

            

            layout = new LinearLayout(_context);

            layout.Orientation = Orientation.Vertical;

            

            layout2 = new AbsoluteLayout(_context);
            

            timeLabel1 = new TextView(_context);
            timeLabel2 = new TextView(_context);
            timeLabel3 = new TextView(_context);
            timeLabel4 = new TextView(_context);

            if (this.timeLogging)
            {
                layout.AddView(timeLabel1);
                layout.AddView(timeLabel2);
                layout.AddView(timeLabel3);
                layout.AddView(timeLabel4);
            }
                

            // If OpenMap returned before setting start, or has not yet reached finish, these
            // fields still hold default(DateTime), and the labels read s0 ms0.
            timeLabel1.Text = "Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString();
            timeLabel2.Text = "Stop: s" + finish.Second.ToString() + " ms" + finish.Millisecond.ToString();

            layout.AddView(_myMapView);

            

            

            // layout2 is added after layout, so it is drawn on top of the map.
            AddView(layout);
            AddView(layout2);

            UserDialogs.Instance.HideLoading();
        }
        async void OpenMap(string path)
        {
            // A missing package ends here with an alert, and the map view gets no Map; the later
            // load in OnVisibilityChanged then takes its null branch.
            if (!System.IO.File.Exists(path))
            {
                UserDialogs.Instance.HideLoading();
                // Set up an alert for the offline map not being downloaded.

                var activity = _context as Android.App.Activity;
                var erralert = new Android.App.AlertDialog.Builder(activity).Create();
                erralert.SetMessage("OFFLINE MAP NOT DOWNLOADED PLACEHOLDER");
                erralert.SetTitle("OFFLINE MAP NOT DOWNLOADED PLACEHOLDER");
                erralert.SetButton(CoordinateMapPage.GetOK(), delegate { erralert.Dismiss(); });
                erralert.Show();
                return;
            }
            try
            {
                start = DateTime.Now;

                try
                {
                    // Opening the package yields to the caller, and everything after this line
                    // runs when it completes.
                    myMapPackage = await MobileMapPackage.OpenAsync(path);


                    //Load the map from the package without having to call `myMapPackage.LoadAsync()`.
                    Map myMap = new Map(Basemap.CreateTopographic());
                    // Falls back to a topographic basemap when the package holds no maps, so a
                    // successful open always gives the view a Map.
                    if (myMapPackage.Maps.Count > 0)
                    {
                        myMap = myMapPackage.Maps.First();
                    }


                    finish = DateTime.Now;


                    Console.WriteLine();
                    Console.WriteLine("Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString() + "    stop: " + finish.Second.ToString() + " ms" + finish.Millisecond.ToString());

                    _myMapView.Map = myMap;
                    // Auto-pan is off, so the location display shows the device position without
                    // moving the map.
                    _myMapView.LocationDisplay.AutoPanMode = Esri.ArcGISRuntime.UI.LocationDisplayAutoPanMode.Off;
                    if (!_myMapView.LocationDisplay.IsEnabled)
                    {
                        _myMapView.LocationDisplay.IsEnabled = true;
                    }

                    // Only rotation is switched off; the other interactions keep their defaults.
                    _myMapView.InteractionOptions = new MapViewInteractionOptions { IsRotateEnabled = false };


                    UserDialogs.Instance.HideLoading();
                    return;
                }


                catch (DivideByZeroException e)
                {
                    UserDialogs.Instance.HideLoading();
                    Console.WriteLine("PROBLEM!");
                    Console.WriteLine("message - " + e.Message);
                    throw e;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error opening map. bad map data. download a fresh map to fix");
                    Console.WriteLine(e.Message);
                    App.NavigationPage.Navigation.PopAsync();
                    UserDialogs.Instance.HideLoading();
                    System.IO.File.Delete(Path.Combine(ConsoleFramework.Instance.GetOfflineMapDirectory(), OfflineMapPage.mapUnit.Name.Replace('/', ' ') + ".mmpk"));
                    return;
                }

            } // try
            catch (DivideByZeroException e)
            {
                UserDialogs.Instance.HideLoading();
                Console.WriteLine("PROBLEM!");
                Console.WriteLine("message - " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Android calls this for visibility changes of this view or of any ancestor; the check
        /// below limits the work to this view itself becoming visible.
        /// </summary>
        protected override async void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            // We only want to do this once, when this control becomes visible.
            if (visibility.Equals(ViewStates.Visible) && changedView.Equals(this))
            {
                var activity = _context as Activity;
                    
                UserDialogs.Instance.ShowLoading(ResourcesString.OfflineMapLoading); 
		   // Location permission is asked for here because OpenMap turned on the location display.
		   var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
		   if (status != PermissionStatus.Granted){await CrossPermissions.Current.RequestPermissionsAsync(new[] {Permission.LocationWhenInUse});}
                try
                {
                    // Loads the Map that OpenMap assigned; if none was assigned, reading
                    // Map.LoadAsync throws NullReferenceException, and that branch only closes the
                    // dialog.
                    await _myMapView.Map.LoadAsync();
                }
                catch (NullReferenceException)
                {
                    UserDialogs.Instance.HideLoading();
		        return;
                }                
                catch (Exception)
                {
                    // Any other load failure is reported to the user as a connection problem.
                    var erralert = new Android.App.AlertDialog.Builder(activity).Create();
                    erralert.SetMessage(ResourcesString.ConnectionProblems + ResourcesString.ComeBackLater);
                    erralert.SetTitle(ResourcesString.NoConnection);
                    erralert.SetButton(CoordinateMapPage.GetOK(), delegate { erralert.Dismiss(); });
                    erralert.Show();                 
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // finish is taken before and after the dialog is hidden, and the two values fill
                // timeLabel3 and timeLabel4 in that order.
                finish = DateTime.Now;


                Console.WriteLine();
                Console.WriteLine("Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString() + "    stop: " + finish.Second.ToString() + " ms" + finish.Millisecond.ToString());
                timeLabel3.Text = "Stop: s" + finish.Second.ToString() + " ms" + finish.Millisecond.ToString();

                UserDialogs.Instance.HideLoading();

                finish = DateTime.Now;


                Console.WriteLine();
                Console.WriteLine("Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString() + "    stop: " + finish.Second.ToString() + " ms" + finish.Millisecond.ToString());
                timeLabel4.Text = "Stop: s" + finish.Second.ToString() + " ms" + finish.Millisecond.ToString();






            }
        }

        private void StopThis()
        {
            
        }

        
        /// <summary>
        /// Both children are measured with exact specs equal to this view's size and laid out at
        /// its origin, so they fill it; for example, bounds l=0, t=100, r=1080, b=1900 give each
        /// child 1080 by 1800.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int widthSpec = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            int heightSpec = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

            layout.Measure(widthSpec, heightSpec);
            layout.Layout(0, 0, r - l, b - t);

            layout2.Measure(widthSpec, heightSpec);
            layout2.Layout(0, 0, r - l, b - t);
        }
        
        /// <summary>
        /// Returns early unless the map reports Loaded; only then is the loading dialog hidden.
        /// </summary>
        private void OnContinueButtonClicked(object sender, EventArgs e)
        {
            if (!_myMapView.Map.LoadStatus.Equals(LoadStatus.Loaded))
            {
                return;
            }
            UserDialogs.Instance.HideLoading();
			System.Console.WriteLine("Contineue clicked");
        }        
    }
}
