using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sollalin.Models;
using Sollalin.Services;
using Sollalin.Views;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    /// <summary>
    /// The signed-in user's tickets; the latest instance is kept in Instance so the home page and
    /// the ticket creation reuse its list.
    /// </summary>
    public class TicketViewModel : ViewModel
    {
        public static TicketViewModel Instance { get; private set; }

        public Page page { get; set; }

        ObservableCollection<Ticket> _tickets = new ObservableCollection<Ticket>();
        public ObservableCollection<Ticket> Tickets
        {
            get { return _tickets; }
            set
            {
                _tickets = value;
                HandlePropertyChanged("Tickets");
            }
        }

        public TicketViewModel()
        {
            Instance = this;
        }

        /// <summary>
        /// Reloads the list from the service; when the call fails the list stays as it was.
        /// </summary>
        public async void RefreshPage()
        {
            List<Ticket> tickets = await Singleton<DataService>.Current.GetAllTickets(0, 50, "9");
            if (tickets == null)
                return;

            tickets.ForEach(tk =>
            {
                tk.state = tk.state.ToUpperInvariant();
                tk.stateColor = tk.state.Equals("OPEN") ? "#00B0DB" : tk.state.Equals("IN PROGRESS") ? "#95C11F" : "#83929B";
            });
            Tickets = new ObservableCollection<Ticket>(tickets);
        }

        public void NavigateToDetail(Ticket ticket)
        {
            // Clearing the list's selection raises the selection event again with no ticket.
            if (ticket == null)
                return;

            ticket.Selected = true;
            Singleton<NavigationService>.Current.NativateToView(new TicketDetailView(ticket));
        }

        public void unselecList()
        {
            foreach (Ticket ticket in Tickets)
                ticket.Selected = false;
        }

        /// <summary>
        /// Puts a ticket created elsewhere into the list, if a list has been loaded.
        /// </summary>
        public static void AddTicket(Ticket ticket, int index)
        {
            Instance?.Tickets.Insert(index, ticket);
        }
    }
}
