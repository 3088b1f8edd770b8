/*
 * Gives the home page a one-ticket preview list and flags for empty, loading and logged-in states.
 * LoadHomeItems takes the first ticket already loaded by TicketViewModel's shared instance, or
 * fetches one through the data service. It then normalises the ticket's state and colour and
 * replaces HomeTickets. Setting HomeTickets sets ListIsEmpty, which sets ListIsENotmpty, so one
 * assignment keeps all three in step.
 */
using Sollalin.Models;
using Sollalin.Services;
using Sollalin.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sollalin.ViewModels
{
    class MainViewModel : ViewModel
    {
        public ObservableCollection<Ticket> _homeTickets { get; set; }
        public ObservableCollection<Ticket> HomeTickets
        {
            get
            {
                return _homeTickets;
            }

            set
            {
                _homeTickets = value;
                // For an empty collection, ListIsEmpty becomes true and ListIsENotmpty false, and
                // each setter raises its own notification.
                ListIsEmpty = _homeTickets.Count > 0 ? false : true;
                HandlePropertyChanged("HomeTickets");
            }
        }
        public bool _listIsEmpty { get; set; }
        public bool ListIsEmpty
        {
            get
            {
                return _listIsEmpty;
            }

            set
            {
                _listIsEmpty = value;
                ListIsENotmpty = value ? false : true;
                HandlePropertyChanged("ListIsEmpty");
            }
        }

        public bool _listIsNotEmpty { get; set; }
        public bool ListIsENotmpty
        {
            get
            {
                return _listIsNotEmpty;
            }

            set
            {
                _listIsNotEmpty = value;
                HandlePropertyChanged("ListIsENotmpty");
            }
        }

        public bool _isLoading { get; set; }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                HandlePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Read from DataService.User each time; no change notification is raised, so bindings
        /// update only when they read again.
        /// </summary>
        public bool isUserLoggedIn
        {
            get
            {
                if (Singleton<DataService>.Current.User == null)
                    return false;

                return true;
            }
        }

        public bool isUserNotLoggedIn
        {
            get
            {
                if (Singleton<DataService>.Current.User == null)
                    return true;

                return false;
            }
        }


        /// <summary>
        /// These assignments go through the setters, so the flags start as empty and not loading.
        /// </summary>
        public MainViewModel()
        {
            HomeTickets = new ObservableCollection<Ticket>();
            ListIsEmpty = true;
            IsLoading = false;
        }

        public async void LoadHomeItems()
        {
            List<Ticket> tempTickets = new List<Ticket>();
            if (TicketViewModel.Instance != null && TicketViewModel.Instance.Tickets != null && TicketViewModel.Instance.Tickets.Count > 0)
            {
                // The count check above ensures GetRange(0, 1) on the copy yields exactly the
                // first ticket.
                tempTickets = new List<Ticket>(TicketViewModel.Instance.Tickets).GetRange(0, 1);
            }
            else
            {
                // Otherwise a single fetch is made with the arguments as given; a null result
                // leaves the preview empty.
                tempTickets = await Singleton<DataService>.Current.GetAllTickets(0, 1, "9");
            }

            ObservableCollection<Ticket> tempList = new ObservableCollection<Ticket>();
            if (tempTickets != null)
            {
                tempTickets.ForEach(tk =>
                {
                    // The state is uppercased before the comparison, so "open" matches "OPEN";
                    // OPEN and IN PROGRESS each get their own colour, and any other state gets the
                    // grey one.
                    tk.state = tk.state.ToUpperInvariant();
                    tk.stateColor = tk.state.Equals("OPEN") ? "#00B0DB" : tk.state.Equals("IN PROGRESS") ? "#95C11F" : "#83929B";
                    tempList.Add(tk);
                });
            }

            this.HomeTickets.Clear();
            // Assigning through the setter raises the HomeTickets change and recomputes both empty
            // flags from the new list's count.
            this.HomeTickets = tempList;
        }

        /// <summary>
        /// A new view is created on each call and pushed through the navigation service.
        /// </summary>
        public void GoToRequests()
        {
            TicketView nextPage = new TicketView();
            Singleton<NavigationService>.Current.NativateToView(nextPage);
        }

        public void GoToVirtualAgent()
        {
            VirtualAgentView nextPage = new VirtualAgentView();
            Singleton<NavigationService>.Current.NativateToView(nextPage);
        }
    }
}
