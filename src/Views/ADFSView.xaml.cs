/*
 * Shows a XAML page bound to its own view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sollalin.ViewModels;
using Sollalin.Services;
using Acr.UserDialogs;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ADFSView : ContentPage
	{
        /// <summary>
        /// Created per page instance, before the constructor body runs.
        /// </summary>
        ADFSViewModel vm = new ADFSViewModel();
        public ADFSView ()
		{
			InitializeComponent ();
            BindingContext = vm;


        }
	}
}
