/*
 * Code-behind for a ticket page that holds one TicketViewModel as its binding context and hands
 * page events to it: a refresh on appearing, navigation to a detail view for a selected ticket,
 * and unselecList on disappearing.
 */
using Sollalin.Models;
using Sollalin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketView : CustomControls.CustomPage
    {
        TicketViewModel _ticketViewModel = new TicketViewModel();

        public TicketView()
        {
            InitializeComponent();
            // Gives the view model a reference back to this page.
            _ticketViewModel.page = this;
            BindingContext = _ticketViewModel;
        }

        protected override void OnAppearing()
        {
            _ticketViewModel.RefreshPage();
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // The selection is cleared after reading so the same row can be tapped again.
            var ticket = (Models.Ticket)args.SelectedItem;
            ((ListView)sender).SelectedItem = null;
            _ticketViewModel.NavigateToDetail(ticket);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _ticketViewModel.unselecList();
        }
    }
}
