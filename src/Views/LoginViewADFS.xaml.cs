/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginViewADFS : ContentPage
    {
        public LoginViewADFS()
        {
            // Builds the controls declared in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
