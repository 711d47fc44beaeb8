/*
 * Shows a map of management units for the current harvest, lets the user pick a point, records
 * which unit contains that point, and then opens the next survey page. The constructor builds the
 * map view from ConsoleFramework.ManagementUnitMapAddress, a graphics overlay for highlighting,
 * and two stacked layouts: one holds the map and the other holds a Continue button. When the view
 * becomes visible, it waits for the map to load, selects every feature of the layer that matches
 * harvest.SpeciesId, and, with accessibility services on, places the point at a county centre and
 * navigates by itself. Each tap repeats the layer selection, tests the tapped point against the
 * selected units, shades the unit that contains it and shows a callout. Continue then copies
 * managementUnit into the harvest and navigates, using the state that _projectedLocation,
 * managementUnit and operationalLayerId carry between these handlers.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Acr.UserDialogs;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DALRENEX.Models;
using DALRENEX.Services;
using DALRENEX.Views;
using App = DALRENEX.App;
using Color = System.Drawing.Color;
using View = Android.Views.View;

namespace DALRENEX.Droid.Views
{
    /// <summary>
    /// As a ViewGroup, this view has no layout rules of its own, so OnLayout sizes and places its
    /// two child layouts by hand.
    /// </summary>
    public class UnitBasedMap : ViewGroup
    {
        /// <summary>
        /// Shared by every handler. Its Map is created once in the constructor, and the handlers
        /// then select features in its operational layers and, in one branch, remove layers from
        /// it.
        /// </summary>
        private MapView _myMapView;
        private View view;
        private LinearLayout layout;
        private AbsoluteLayout layout2;
        private Context _context;
        CoordinateMap turkeyMap;
        /// <summary>
        /// Holds the chosen point in WGS84, set either by a tap or by the accessibility
        /// auto-placement. OnContinueButtonClicked treats a non-null value as the sign that a
        /// location was chosen.
        /// </summary>
        MapPoint _projectedLocation;
        /// <summary>
        /// start is taken in the constructor and finish after loading. Only their seconds and
        /// milliseconds parts are printed, so a span that crosses a minute boundary does not read
        /// as a difference.
        /// </summary>
        DateTime start;
        DateTime finish;
        /// <summary>
        /// Set only by CheckForAutoGenerateLocation. When it is non-null after loading,
        /// OnVisibilityChanged centres the map on it.
        /// </summary>
        Esri.ArcGISRuntime.Geometry.MapPoint center;
        /// <summary>
        /// When true, each selection pass keeps the species layer from the first id set and removes
        /// the other two species layers. When false, it uses a second id set and removes nothing.
        /// </summary>
        bool sameMaps = false; //use this if speciesid as specified in code sections is the name of both feature layers (meaning the maps do not change from 2018 to 2019)

        /// <summary>
        /// Captured once from ConsoleFramework.CurrentHarvest when the view is built. The
        /// load-failure path reads ConsoleFramework.CurrentHarvest directly for its species checks
        /// instead.
        /// </summary>
        Harvest harvest;

        private FeatureLayer _shapefileFeatureLayer;
        /// <summary>
        /// Drawn over the map. The tap handler clears it before adding, so it holds at most one
        /// graphic, the shading of the last unit tapped inside. A tap outside every unit leaves the
        /// previous shading in place.
        /// </summary>
        private GraphicsOverlay _graphicFeatureLayer;
        /// <summary>
        /// Id of the species layer used by the last selection pass. Each pass resets it to empty,
        /// so it stays empty for a species id other than 101, 114 or 110.
        /// </summary>
        private string operationalLayerId;
        /// <summary>
        /// UnitNumber attribute, as a string, of the unit that contains the chosen point. It is
        /// copied onto the BigGameHarvest just before navigation.
        /// </summary>
        private string managementUnit;
        TextView timeLabel1;
        TextView timeLabel2;
        TextView timeLabel3;
        TextView timeLabel4;
        /// <summary>
        /// The four timing labels are added to the layout only when this is true. Their text is set
        /// either way.
        /// </summary>
        bool timeLogging = false;
        Button continueButton;

        /// <summary>
        /// layout holds the optional timing labels and then the map, in vertical order. layout2
        /// holds only the Continue button. Because layout2 is added after layout, it is drawn on
        /// top, so the button floats over the map.
        /// </summary>
        public UnitBasedMap(Context context) : base(context)
        {
            _context = context;
            harvest = ConsoleFramework.CurrentHarvest;
            start = DateTime.Now;

            _myMapView = new MapView();
            // Only the map reference is created here. Loading waits until OnVisibilityChanged
            // awaits LoadAsync, and the continue handler refuses to act until that load has
            // finished.
            _myMapView.Map = new Map(new System.Uri(ConsoleFramework.ManagementUnitMapAddress));
            // Every tap on the map goes through OnMapViewTapped into MyMapView_GeoViewTapped.
            _myMapView.GeoViewTapped += OnMapViewTapped;
            _graphicFeatureLayer = new GraphicsOverlay();
            // The overlay has to be attached to the map view, or the highlight graphics added
            // later would not be drawn.
            AddGraphicFeatureLayer();

            layout = new LinearLayout(_context);
            layout.Orientation = Orientation.Vertical;
            // An AbsoluteLayout lets OnLayout place the button at an explicit Y position over the
            // map.
            layout2 = new AbsoluteLayout(_context);

            timeLabel1 = new TextView(_context);
            timeLabel2 = new TextView(_context);
            timeLabel3 = new TextView(_context);
            timeLabel4 = new TextView(_context);
            if (timeLogging)
            {
                layout.AddView(timeLabel1);
                layout.AddView(timeLabel2);
                layout.AddView(timeLabel3);
                layout.AddView(timeLabel4);
            }
            // Records the construction time. The label appears only when timeLogging is true.
            timeLabel1.Text = "Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString();

            layout.AddView(_myMapView);

            continueButton = new Button(_context);
            continueButton.Text = "Continue";
            continueButton.Click += OnContinueButtonClicked;
            layout2.AddView(continueButton);

            AddView(layout);
            AddView(layout2);
        }

        /// <summary>
        /// Runs on every visibility change of this view or its ancestors, but does its work only
        /// when this view itself becomes visible. Showing the view again repeats the permission
        /// check, the layer selection and the alert.
        /// </summary>
        protected override async void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            
            base.OnVisibilityChanged(changedView, visibility);
            // changedView can be a parent whose visibility changed, so the Equals(this) check
            // limits the work to this view's own change.
            if (visibility.Equals(ViewStates.Visible) && changedView.Equals(this))
            {
                // Used as the owner of the alert dialogs built below. It is null if the context is
                // not an Activity.
                Activity activity = _context as Activity;

                // The loading indicator stays up until one of the HideLoading calls below: the one
                // in the failure path or the one after selection.
                UserDialogs.Instance.ShowLoading(ResourcesString.MapLoading);

                // Any exception from the permission calls or from loading the map lands in the
                // catch below, which treats it as a connection problem.
                try
                {
                    // The permission is requested only when it is not already granted. The result
                    // is not checked, and the map loads whether or not the user grants it.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);
                    }

                    //Wait for the map to load before making changes
                    await _myMapView.Map.LoadAsync();
                }
                catch (Exception)
                {
                    // Explains the failure, then lets the user skip the map by navigating straight
                    // to the next page.
                    AlertDialog erralert = new AlertDialog.Builder(activity).Create();
                    erralert.SetMessage(ResourcesString.ConnectionProblems + ResourcesString.ComeBackLater);
                    erralert.SetTitle(ResourcesString.NoConnection);
                    erralert.SetButton(CoordinateMapPage.GetOK(), (c, ev) => erralert.Dismiss());
                    erralert.Show();

                    //no map available, move on to the next screen
                    if (harvest.Submitted != null && harvest.Submitted.Equals("b"))
                    {
                        // Order of checks: a Submitted value of "b" goes to the summary before any
                        // species test, then turkey, small game and big game. A harvest that
                        // matches none of them stays on this view with only the dialog.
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
                    // Hides the indicator here because the return skips the HideLoading calls on
                    // the success path.
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                // Marks when loading finished. timeLabel3 shows it only when timeLogging is true.
                finish = DateTime.Now;
                Console.WriteLine();
                Console.WriteLine("Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString() + "    stop: " + finish.Second.ToString() + " ms" + finish.Millisecond.ToString());
                timeLabel3.Text = "Stop: s" + finish.Second.ToString() + " ms" + finish.Millisecond.ToString();

                Console.WriteLine("Lets see what we got.");

                // The "1=1" clause matches every row, so every unit in the layer becomes selected.
                // The later containment test walks this whole selection.
                QueryParameters myParams = new QueryParameters
                {
                    WhereClause = "1=1"
                };

                // Prints each operational layer id, which shows what the layer-id strings below
                // must match.
                foreach (var eachLayer in _myMapView.Map.OperationalLayers)
                {
                    Console.WriteLine(eachLayer.Id);
                }
                // Reset before choosing, so an unmatched species leaves the id empty.
                operationalLayerId = "";

                // Species ids map to names further down: 101 is "Deer", 114 is "Pronghorn" and 110
                // is "Mule Deer".
                if (sameMaps)
                {
                    if (harvest.SpeciesId.Equals(101L))
                    {
                        operationalLayerId = "WhitetailDeerMU_shapefile_7694";
                        // The layer is read as a FeatureCollectionLayer, and only its first table
                        // is used.
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        // SelectionMode.New replaces any earlier selection in this table instead
                        // of adding to it.
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                        // Dropping the two other species layers leaves only the chosen species'
                        // units on the map.
                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);
                    }
                    else if (harvest.SpeciesId.Equals(114L))
                    {
                        operationalLayerId = "PronghornMU_shapefile_5947";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);
                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);
                    }
                    else if (harvest.SpeciesId.Equals(110L))
                    {
                        operationalLayerId = "MuleDeerMU_shapefile_7262";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                        _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);
                    }
                }
                else
                {
                    // This id set keeps every layer on the map and only selects features in the
                    // species layer.
                    if (harvest.SpeciesId.Equals(101L))
                    {
                        operationalLayerId = "Whitetail_Deer MU_20180906_shapefile_2728";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                    else if (harvest.SpeciesId.Equals(114L))
                    {
                        operationalLayerId = "PronghornMU_shapefile_9826";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                    else if (harvest.SpeciesId.Equals(110L))
                    {
                        operationalLayerId = "MuleDeerMU_shapefile_6319";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                }

                // With accessibility on, this places the point, finds its unit and navigates. With
                // accessibility off, it returns without doing anything, so the code below runs in
                // both cases.
                await CheckForAutoGenerateLocation();

                Console.WriteLine("That's what we got.");


                // Ends with the loading indicator hidden once selection is done.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowLoading(null);
                UserDialogs.Instance.HideLoading();


                // For any other species, animalType stays empty, and the alert text then has
                // nothing between its two parts.
                String animalType = "";
                if (harvest.SpeciesId.Equals(101L))
                {
                    animalType = "Deer";
                }
                else if (harvest.SpeciesId.Equals(114L))
                {
                    animalType = "Pronghorn";
                }
                else if (harvest.SpeciesId.Equals(110L))
                {
                    animalType = "Mule Deer";
                }

                // Reads the same two accessibility flags that CheckForAutoGenerateLocation checks.
                AccessibilityManager manager = (AccessibilityManager)this.Context.GetSystemService(Context.AccessibilityService);
                // The instructions are shown only when both flags are off, which is exactly the
                // case where CheckForAutoGenerateLocation did not place a point and navigate.
                if (!manager.IsEnabled && !manager.IsTouchExplorationEnabled)
                {
                    AlertDialog alert = new AlertDialog.Builder(activity).Create();
                    alert.SetMessage(ResourcesString.SelectLocation + ResourcesString.DMUExplaination1 + animalType + ResourcesString.DMUExplaination2);
                    alert.SetButton(CoordinateMapPage.GetOK(), (c, ev) => alert.Dismiss());
                    alert.Show();
                }

                // center is non-null only after the accessibility branch has run. A scale of
                // 500000 means 1:500,000 around the county centre.
                if (center != null)
                {
                    Esri.ArcGISRuntime.Mapping.Viewpoint viewpoint = new Esri.ArcGISRuntime.Mapping.Viewpoint(center, 500000);
                    _myMapView.SetViewpoint(viewpoint);
                }

                // Second timing mark, taken after the alert and viewpoint. timeLabel4 shows it
                // only when timeLogging is true.
                finish = DateTime.Now;
                Console.WriteLine();
                Console.WriteLine("Start: s" + start.Second.ToString() + " ms" + start.Millisecond.ToString() + "    stop: " + finish.Second.ToString() + " ms" + finish.Millisecond.ToString());
                timeLabel4.Text = "Stop: s" + finish.Second.ToString() + " ms" + finish.Millisecond.ToString();
            }
        }

        /// <summary>
        /// Picks a location without a tap for accessibility users: the centre of the harvest's
        /// county, or county 227 when the harvest has none. It then finds the containing unit the
        /// same way the tap handler does, stores it and navigates. With both accessibility flags
        /// off, it does nothing.
        /// </summary>
        private async Task CheckForAutoGenerateLocation()
        {
            AccessibilityManager manager = (AccessibilityManager)this.Context.GetSystemService(Context.AccessibilityService);

            // A point is placed automatically only if either flag is on.
            if (manager.IsEnabled || manager.IsTouchExplorationEnabled)
            {
                //accessibility on, auto-generate
                harvest.autoHarvestLocation = "Y";
                // CountyId is nullable. The null test guards the cast to long below.
                if (harvest.CountyId != null)
                {
                    // MapPoint takes x then y, so longitude comes before latitude.
                    CountyCode county = ConsoleFramework.Instance.GetCountyCode((long)harvest.CountyId);
                    center = new Esri.ArcGISRuntime.Geometry.MapPoint(county.Longitude,
                   county.Latitude, Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84);
                }
                else
                {
                    //whitetail deer county too, just a generic
                    CountyCode county = ConsoleFramework.Instance.GetCountyCode(227);
                    // Fallback county used when the harvest has no CountyId.
                    center = new Esri.ArcGISRuntime.Geometry.MapPoint(county.Longitude,
                county.Latitude, Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84);
                }


                // center is already in WGS84, so projecting to WGS84 keeps its coordinates. The
                // result becomes _projectedLocation, just as a tapped point would.
                Esri.ArcGISRuntime.Geometry.Geometry myGeometry = Esri.ArcGISRuntime.Geometry.GeometryEngine.Project(center, Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84);
                _projectedLocation = myGeometry as MapPoint;

                // Same select-all clause as on load, so the whole layer is selected again before
                // the containment test.
                QueryParameters myParams = new QueryParameters
                {
                    WhereClause = "1=1"
                };

                foreach (var eachLayer in _myMapView.Map.OperationalLayers)
                {
                    Console.WriteLine(eachLayer.Id);
                }
                operationalLayerId = "";

                // This selection runs again after the identical pass in OnVisibilityChanged, with
                // the same layer ids and the same removals.
                if (sameMaps)
                {
                // SpeciesId is compared as a number here, while the load handler uses Equals with
                // long literals. The species codes are the same.
                if (harvest.SpeciesId == 101)
                    {
                        operationalLayerId = "WhitetailDeerMU_shapefile_7694";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);


                    // Removes the two layers that are not for this species.
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);
                }
                else if (harvest.SpeciesId == 114)
                {
                        operationalLayerId = "PronghornMU_shapefile_5947";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);

                }
                else if (harvest.SpeciesId == 110)
                {
                        operationalLayerId = "MuleDeerMU_shapefile_7262";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);

                }
            }
                else
                {
                    // Second id set, chosen when sameMaps is false. No layers are removed here.
                    if (harvest.SpeciesId == 101)
                    {
                        operationalLayerId = "Whitetail_Deer MU_20180906_shapefile_2728";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                    else if (harvest.SpeciesId == 114)
                    {
                        operationalLayerId = "PronghornMU_shapefile_9826";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                    else if (harvest.SpeciesId == 110)
                    {
                        operationalLayerId = "MuleDeerMU_shapefile_6319";
                        var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                        var featureTable = featureCollection.Tables[0];
                        await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
                    }
                }
                // Reads back the selection made just above. With the select-all clause, this is
                // every unit in the species layer.
                var selectedFeatures = await (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection.Tables[0].FeatureLayer.GetSelectedFeaturesAsync();
                string inShadedArea = "This is NOT in the shaded region.";
                foreach (Esri.ArcGISRuntime.Data.Feature feature in selectedFeatures)
                {

                    // Contains needs both geometries in one spatial reference, so the WGS84 point
                    // is projected into the reference the layer's features use. myGeometry is
                    // overwritten, so the next feature projects from the last result.
                    myGeometry = Esri.ArcGISRuntime.Geometry.GeometryEngine.Project(myGeometry, feature.Geometry.SpatialReference);
                    // The first unit that contains the point wins, because of the break below.
                    if (Esri.ArcGISRuntime.Geometry.GeometryEngine.Contains(feature.Geometry, myGeometry))
                    {
                        //It does contain.
                        Console.WriteLine("Inside this feature: Name is " + feature.Attributes["UnitNumber"]?.ToString());
                        inShadedArea = "";
                        inShadedArea += "Management Unit " + (feature.GetAttributeValue("UnitNumber")).ToString();
                        // If no unit contains the point, managementUnit keeps whatever value it
                        // already had.
                        managementUnit = (feature.GetAttributeValue("UnitNumber")).ToString();

                        break;
                    }
                }

                //continue as usual for non-TalkBack
                
                UserDialogs.Instance.HideLoading();
                // Leaves the loading indicator hidden before leaving the map.
                UserDialogs.Instance.ShowLoading(null);
                UserDialogs.Instance.HideLoading();

                //Move on to the next screen based on species
                ((BigGameHarvest)harvest).ManagementUnit = managementUnit;
                // The unit was stored on the harvest just above. Navigation follows the same order
                // as the load-failure path: a Submitted value of "b" goes to the summary first,
                // then turkey, small game and big game.
                if (harvest.Submitted != null && harvest.Submitted.Equals("b"))
                {
                    App.NavigationPage.Navigation.PushAsync(new SummaryPage());
                }
                else if (harvest.IsTurkey())
                {
                    // Logged before the turkey page is pushed.
                    Console.WriteLine("Moving off map");
                    App.NavigationPage.Navigation.PushAsync(new TurkeySurveyPageOne());
                }
                else if(harvest.IsSmallGame())
                {
                    App.NavigationPage.Navigation.PushAsync(new GeneralHuntingSurveyPage());
                }
                else if(harvest.IsBigGame())
                {
                    App.NavigationPage.Navigation.PushAsync(new BigGameSurveyPage());
                }
            }
        }
        private void StopThis()
        {
        }

        /// <summary>
        /// Both layouts fill the full view.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
			// r - l and b - t are this view's width and height. Exactly specs force each child
			// layout to fill them.
			int widthSpec = MeasureSpec.MakeMeasureSpec(r - l,
							  MeasureSpecMode.Exactly);
			int heightSpec = MeasureSpec.MakeMeasureSpec(b - t,
							  MeasureSpecMode.Exactly);

			// Child coordinates are relative to this view, so both layouts are placed from 0,0 and
			// cover the whole area, one on top of the other.
			this.layout.Measure(widthSpec, heightSpec);
			this.layout.Layout(0, 0, r - l, b - t);

            this.layout2.Measure(widthSpec, heightSpec);
            this.layout2.Layout(0, 0, r - l, b - t);

            // Pixel values: in a view 1920 high and 1080 wide, the button sits at y = 1920 - 198 =
            // 1722 and is 1080 - 60 = 1020 wide.
            this.continueButton.SetY(b - t - 198);
            this.continueButton.SetWidth(r - l - 60);
        }
        
        /// <summary>
        /// Continue only navigates once a location exists. A tap outside every unit still counts as
        /// a location, with managementUnit left null.
        /// </summary>
        void OnContinueButtonClicked(object sender, EventArgs e)
        {
            //In case the map hasn't loaded in, prevent a crash.
            if (!_myMapView.Map.LoadStatus.Equals(LoadStatus.Loaded))
            {
                // Returns silently while the map is still loading or has failed, so taps on
                // Continue before then do nothing.
                return;
            }

            // Leaves the loading indicator hidden before navigating or showing the dialog.
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.ShowLoading(null);
            UserDialogs.Instance.HideLoading();
            Console.WriteLine("Contineue clicked");
            // _projectedLocation is set at the start of every tap and by auto-placement, so any
            // tap on the map lets the user continue.
            if (_projectedLocation != null)
            {
                //Move on to the next screen based on species
                ((BigGameHarvest)harvest).ManagementUnit = managementUnit;
                // Same navigation order as the other two paths: a Submitted value of "b" goes to
                // the summary, then turkey, small game and big game.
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
                //Dialog box with explanation
                AlertDialog alert = new AlertDialog.Builder(_context as Activity).Create();
                // Shown when no point has been chosen yet. The user stays on the map.
                alert.SetMessage(CoordinateMapPage.GetNoChosenText());
                alert.SetButton(CoordinateMapPage.GetOK(), (c, ev) => alert.Dismiss());
                alert.Show();
            }



        }

        /// <summary>
        /// Handles one tap: it stores the point in WGS84, reselects the species layer, finds the
        /// first unit that contains the point, shades that unit and shows a callout naming it. Each
        /// call awaits several times, so quick repeated taps can overlap.
        /// </summary>
        private async void MyMapView_GeoViewTapped(Esri.ArcGISRuntime.Geometry.MapPoint mapLocation)
        {
            //get relative latitude and longitude
            Esri.ArcGISRuntime.Geometry.Geometry myGeometry = Esri.ArcGISRuntime.Geometry.GeometryEngine.Project(mapLocation, Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84);
            // Stored before the unit search, so it is set even when the tap falls outside every
            // unit.
            _projectedLocation = myGeometry as MapPoint;

            // Select-all clause again. Each tap rebuilds the selection before testing containment.
            QueryParameters myParams = new QueryParameters
            {
                WhereClause = "1=1"
            };

            foreach (var eachLayer in _myMapView.Map.OperationalLayers)
            {
                Console.WriteLine(eachLayer.Id);
            }
            // Reset so that an unmatched species leaves the id empty.
            operationalLayerId = "";

            // The same species and id branches run on every tap, including the removals when
            // sameMaps is true.
            if (sameMaps)
            {
                if (harvest.SpeciesId == 101)
            {
                operationalLayerId = "WhitetailDeerMU_shapefile_7694";
                var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                var featureTable = featureCollection.Tables[0];
                await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                // Keeps only the whitetail layer, matching the removals in the other handlers.
                _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);

            }
            else if (harvest.SpeciesId == 114)
            {
                operationalLayerId = "PronghornMU_shapefile_5947";
                    var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                    var featureTable = featureCollection.Tables[0];
                    await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["MuleDeerMU_shapefile_7262"]);



            }
            else if (harvest.SpeciesId == 110)
            {
                operationalLayerId = "MuleDeerMU_shapefile_7262";
                var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                    var featureTable = featureCollection.Tables[0];
                    await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["PronghornMU_shapefile_5947"]);
                    _myMapView.Map.OperationalLayers.Remove(_myMapView.Map.OperationalLayers["WhitetailDeerMU_shapefile_7694"]);

            }
            }
            else
            {
                // Second id set. All layers stay on the map.
                if (harvest.SpeciesId == 101)
            {
                operationalLayerId = "Whitetail_Deer MU_20180906_shapefile_2728";
                var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                var featureTable = featureCollection.Tables[0];
                await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);
            }
            else if (harvest.SpeciesId == 114)
            {
                operationalLayerId = "PronghornMU_shapefile_9826";
                var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                var featureTable = featureCollection.Tables[0];
                await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);



            }
            else if (harvest.SpeciesId == 110)
            {
                operationalLayerId = "MuleDeerMU_shapefile_6319";
                var featureCollection = (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection;
                var featureTable = featureCollection.Tables[0];
                await featureTable.FeatureLayer.SelectFeaturesAsync(myParams, SelectionMode.New);

            }
            }


            //First, see if the map in question contains.

            string inShadedArea = "This is NOT in the shaded region.";
            // A tap outside every unit leaves no unit chosen, not the one of an earlier tap.
            managementUnit = null;
            // With the select-all clause, this returns every unit in the species layer, and each
            // one is tested in turn.
            var selectedFeatures = await (_myMapView.Map.OperationalLayers[operationalLayerId] as FeatureCollectionLayer).FeatureCollection.Tables[0].FeatureLayer.GetSelectedFeaturesAsync();
            foreach (Esri.ArcGISRuntime.Data.Feature feature in selectedFeatures)
            {

                // Projects the WGS84 point into the unit's spatial reference so that Contains
                // compares like with like.
                myGeometry = Esri.ArcGISRuntime.Geometry.GeometryEngine.Project(myGeometry, feature.Geometry.SpatialReference);
                // The first unit that contains the point is used, and the break stops the search.
                if (Esri.ArcGISRuntime.Geometry.GeometryEngine.Contains(feature.Geometry, myGeometry))
                {
                    //It does contain.
                    Console.WriteLine("Inside this feature: Name is " + feature.Attributes["UnitNumber"]?.ToString());
                    inShadedArea = "";
                    inShadedArea += "Management Unit " + (feature.GetAttributeValue("UnitNumber")).ToString();
                    // Example: a tap inside a unit whose UnitNumber is 12 sets managementUnit to
                    // "12" and the callout text to "Management Unit 12".
                    managementUnit = (feature.GetAttributeValue("UnitNumber")).ToString();

                    //Let's color it.
                    SimpleLineSymbol lineSymbol = new SimpleLineSymbol(SimpleLineSymbolStyle.Solid, System.Drawing.Color.DeepSkyBlue, 3);
                    // Gray fill with a solid deep sky blue outline 3 wide. The 0.25 opacity is set
                    // on the whole overlay, so the fill and the outline both show at a quarter
                    // opacity over the map.
                    SimpleFillSymbol fillSymbol = new SimpleFillSymbol(SimpleFillSymbolStyle.Solid, System.Drawing.Color.Gray, lineSymbol);
                    Esri.ArcGISRuntime.UI.Graphic myPolygonGraphics = new Esri.ArcGISRuntime.UI.Graphic(feature.Geometry, fillSymbol);
                    // Clearing first keeps only the newly tapped unit shaded.
                    _graphicFeatureLayer.Graphics.Clear();
                    _graphicFeatureLayer.Graphics.Add(myPolygonGraphics);
                    _graphicFeatureLayer.Opacity = .25;
                    Console.WriteLine("Colored!");
                    Console.WriteLine(" ");

                    break;
                }
            }

            //Then, create the string that shows the results.

            var callout = new CalloutDefinition(CoordinateMapPage.GetHarvestLocationText(), inShadedArea);
            // The callout title comes from CoordinateMapPage. The detail text is either
            // "Management Unit N" or the NOT-in-region message.
            var calloutStyle = new CalloutStyle();
            calloutStyle.BorderColor = Color.Black;
            calloutStyle.BorderWidth = .33;
            _myMapView.CalloutStyle = calloutStyle;
            // The callout is anchored at the tapped point in the map's own coordinates, not at the
            // projected WGS84 copy.
            _myMapView.ShowCalloutAt(mapLocation, callout);
        }

        /// <summary>
        /// Passes only the map location on. The async handler is not awaited, so this returns
        /// before the unit search ends.
        /// </summary>
        void OnMapViewTapped(object sender, GeoViewInputEventArgs args)
        {
            MyMapView_GeoViewTapped(args.Location);
        }

        /// <summary>
        /// Called once, from the constructor, before any tap can add graphics to the overlay.
        /// </summary>
        private void AddGraphicFeatureLayer()
        {
            _myMapView.GraphicsOverlays.Add(_graphicFeatureLayer);

        }
    }
}
