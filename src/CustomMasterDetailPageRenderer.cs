/*
 * Renders MasterDetail pages through the AppCompat master-detail renderer, registered by the
 * assembly attribute, and after each layout pass gives the toolbar's navigation button the
 * accessibility label Menu.
 */
using AndroidX.AppCompat.Widget;
using DALRENEX;
using DALRENEX.Droid;
using DALRENEX.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(MasterDetail),
    typeof(CustomMasterDetailPageRenderer))]
namespace DALRENEX.Droid
{
    public class CustomMasterDetailPageRenderer : MasterDetailPageRenderer
    {
        protected override void OnLayout(bool changed,
            int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // Layout passes where the toolbar or its icon is missing are skipped.
            if (toolbar != null && toolbar.NavigationIcon != null)
            {
                (toolbar.NavigationIcon.Callback
                    as Android.Widget.ImageButton)
                    .ContentDescription = "Menu";
            }
        }
    }
}
