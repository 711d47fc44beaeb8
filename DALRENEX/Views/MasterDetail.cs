/*
 * A menu page plus a detail page; the detail is App's shared NavigationPage, which must already be
 * set.
 */
using Xamarin.Forms;

namespace DALRENEX.Views
{
    public class MasterDetail : MasterDetailPage
    {
        public MasterDetail()
        {
            Master = new ContentPage { Title = "Menu" };
            Detail = App.NavigationPage;
        }
    }
}
