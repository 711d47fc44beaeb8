/*
 * Declares an empty type with only a parameterless constructor, no base class and no behavior.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace DALRENEX.Droid
{
    public class CustomNavigationPageRenderer 
    {
        public CustomNavigationPageRenderer()
        {
        }
    }
}
