/*
 * Builds the login page, binds it to a new LoginViewModel, and gives that view model a callback
 * that shows a localized invalid-login alert.
 */
using Sollalin.ViewModels;
using Sollalin.CustomControls;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : CustomPage
    {
        public LoginView()
        {
            var viewModel = new LoginViewModel();
            BindingContext = viewModel;

            // The texts are read once here and captured, so the alert uses the values current when
            // the page is built.
            var er = Sollalin.Resources.AppResources.Error;
            var iu = Sollalin.Resources.AppResources.InvalidLogin;
            var cancel = Sollalin.Resources.AppResources.Ok;
            viewModel.DisplayInvalidLoginPrompt = () => DisplayAlert(er, iu, cancel);

            InitializeComponent();
        }
    }
}
