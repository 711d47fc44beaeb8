/*
 * Reports the device's current language as a two-letter ISO code and registers itself with the
 * Xamarin.Forms DependencyService.
 */
using System.Globalization;
using DALRENEX.Services;
using Xamarin.Forms;
[assembly: Dependency(typeof(DALRENEX.Droid.Services.Localize_Android))]
namespace DALRENEX.Droid.Services
{
    public class Localize_Android : ILocalize
    {
        public Localize_Android() { }
        public string GetCurrentLanguage()
        {
            return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}
