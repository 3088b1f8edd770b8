/*
 * A reusable header view whose layout comes from its XAML markup, compiled at build time and
 * loaded on construction.
 */
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderMain : ContentView
    {
        public HeaderMain()
        {
            // Builds the child views and assigns the named fields, so it must run before any of
            // them is used.
            InitializeComponent();
        }

        public async Task GetAndSetWeather()
        {
        }

    }
}
