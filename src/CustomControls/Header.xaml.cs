/*
 * A content view with compiled XAML that builds its markup-declared elements when it is
 * constructed.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Header : ContentView
    {
        public Header()
        {
            // Creates the elements declared in XAML, so any code that uses them must run after
            // this call.
            InitializeComponent();
        }

        public async Task GetAndSetWeather()
        {

        }
    }
}
