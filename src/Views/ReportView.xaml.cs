/*
 * Builds a report page around one view model, kept for the page's lifetime, which is refreshed and
 * hooked to the footer's OK button each time the page appears and unhooked when the page leaves.
 */
using System.Threading.Tasks;
using Sollalin.CustomControls;
using Sollalin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportView : CustomPage
    {
        private ReportViewModel _reportViewModel;

        public ReportView()
        {
            InitializeComponent();
            _reportViewModel = new ReportViewModel();
            _reportViewModel.page = this;
            BindingContext = _reportViewModel;
        }

        protected override void OnAppearing()
        {
            _reportViewModel.RefreshPage(LayoutTicketButtons);
            Task.Run(() => { return FooterControl.GetContact(); });

            // This handler is added on every appearance, so the matching removal in OnDisappearing
            // keeps it from being attached more than once.
            Footer.OnTapOkButtonTriggered += _reportViewModel.HandleOkButton;
            _reportViewModel.CheckIfThereIsSomeEnable();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Footer.TriggerOnCheckboxTapEvent(this, false);
            Footer.OnTapOkButtonTriggered -= _reportViewModel.HandleOkButton;
            // Clears the selected ticket type so the next appearance starts without one.
            _reportViewModel.CurrentTicketType = null;
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {

        }
    }
}
