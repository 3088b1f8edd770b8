/*
 * Builds the page where the user picks a ticket type. Each type from the data service becomes a
 * grid row with a button and a round checkbox, and the checkboxes behave as a single-choice group
 * that sets currentTicketType. HandleOkButton then opens ticket creation for "REQ" types or sends
 * the type's config_message to the virtual agent chat. The types are cached in a static list
 * shared by all instances and fetched again only when that list is null or empty. After each
 * checkbox change, the footer is told whether any box is checked.
 */
using Microsoft.AppCenter.Crashes;
using Sollalin.CustomControls;
using Sollalin.General;
using Sollalin.Models;
using Sollalin.Resources;
using Sollalin.Services;
using Sollalin.Views;
using IntelliAbb.Xamarin.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    public class ReportViewModel : ViewModel
    {
        private Acr.UserDialogs.IUserDialogs _dialogService => Acr.UserDialogs.UserDialogs.Instance; //Since this is an interface, it is ok if we do not inject it.

        /// <summary>
        /// Static, so every instance sees the same list; it is filled by SetButtonsTickets or
        /// RefreshTypeOfTickets when it is null or empty.
        /// </summary>
        public static List<TicketType> ticketsType { get; set; } = new List<TicketType>();
        private TicketType currentTicketType;

        /// <summary>
        /// Rebuilt by SetButtonsTickets with one checkbox per row shown; used to enforce the single
        /// choice and by IsSomeCheckBoxEnabled.
        /// </summary>
        private List<Checkbox> checkboxList;

        public Xamarin.Forms.Page page { get; set; }

        public ObservableCollection<Xamarin.Forms.Button> _buttonList { get; set; }

        public ObservableCollection<Xamarin.Forms.Button> ButtonList
        {
            get
            {
                return _buttonList;
            }

            set
            {
                _buttonList = value;
                HandlePropertyChanged("ButtonList");
            }
        }

        /// <summary>
        /// Copied from the static list when the instance is built, so it holds whatever types were
        /// cached at that moment.
        /// </summary>
        public ObservableCollection<TicketType> observableTicketsType { get; set; } = new ObservableCollection<TicketType>(ticketsType);
        public ObservableCollection<TicketType> ObservableTicketsType
        {
            get
            {
                return observableTicketsType;
            }

            set
            {
                observableTicketsType = value;
                HandlePropertyChanged("ObservableTicketsType");
            }
        }

        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public TicketType CurrentTicketType
        {
            get
            {
                return currentTicketType;
            }

            set
            {
                currentTicketType = value;
            }
        }
        /// <summary>
        /// Returns a new one-item collection holding a default TicketType on every read.
        /// </summary>
        public ObservableCollection<TicketType> MockTicketType
        {
            get
            {
                TicketType testType = new TicketType();
                ObservableCollection<TicketType> mockList = new ObservableCollection<TicketType>() { testType };
                return mockList;
            }
        }

        public ICommand TicketAction { get; protected set; }

        /// <summary>
        /// At this point checkboxList is empty and currentTicketType is null, so
        /// CheckIfThereIsSomeEnable changes nothing here.
        /// </summary>
        public ReportViewModel()
        {
            ButtonList = new ObservableCollection<Xamarin.Forms.Button>();
            TicketAction = new Command<TicketType>(CreateTicket);
            checkboxList = new List<Checkbox>();
            CheckIfThereIsSomeEnable();
        }

        /// <summary>
        /// Matches StyleId, which holds the trimmed and possibly shortened button text, against the
        /// raw config_name, so only names of up to 32 characters without surrounding spaces are
        /// found.
        /// </summary>
        public void CheckIfThereIsSomeEnable()
        {
            if (currentTicketType != null)
            {
                foreach (Checkbox checkbox in checkboxList)
                {
                    if (checkbox.StyleId == currentTicketType.config_name)
                    {
                        checkbox.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// The loading dialog is hidden whether building the rows succeeds or throws; an exception
        /// is reported to App Center.
        /// </summary>
        public async void RefreshPage(StackLayout layout)
        {
            try
            {
                _dialogService.ShowLoading(AppResources.Loading);
                await SetButtonsTickets(layout);
                _dialogService.HideLoading();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _dialogService.HideLoading();
            }
        }

        private async Task SetButtonsTickets(StackLayout layout)
        {
            // Rows and their checkboxes are rebuilt from scratch.
            layout.Children.Clear();
            checkboxList.Clear();
            // Fetches only when nothing is cached; if the fetch returns null, the page navigates
            // back instead of showing rows.
            if (ticketsType == null || ticketsType.Count == 0)
            {
                ticketsType = await Singleton<DataService>.Current.GetTicketsType();
            }
            if (ticketsType != null)
            {
                foreach (TicketType ticketType in ticketsType)
                {
                    // Types that are null or have no config_name get no row.
                    if (ticketType != null && !string.IsNullOrEmpty(ticketType.config_name))
                    {
                        string buttonText = GetButtonText(ticketType);
                        Xamarin.Forms.Button customButton = new Xamarin.Forms.Button
                        {
                            Text = buttonText,
                            FontSize = 16,
                            BackgroundColor = Color.Transparent,
                            Margin = new Thickness(0, 4, 0, 4),
                            CornerRadius = 0,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            TextColor = Constants.MainPageTitleColor,
                        };

                        // "REQ" types carry the whole TicketType as the parameter, and the others
                        // carry only their config_message string, matching the two branches of
                        // HandleOkButton.
                        if (ticketType.config_type == "REQ")
                            customButton.CommandParameter = ticketType;
                        else
                            customButton.CommandParameter = ticketType.config_message;

                        Grid ticketGrid = CreateGrid();

                        StackLayout l = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Spacing = 10,
                        };
                        StackLayout r = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Spacing = 10,
                        };

                        // StyleId holds the button text so CheckIfThereIsSomeEnable can find this
                        // box later.
                        Checkbox checkbox = new Checkbox
                        {
                            OutlineColor = Constants.CheckboxColor,
                            CheckColor = Constants.CheckboxColor,
                            Shape = Shape.Circle,
                            FillColor = Color.Transparent,
                            StyleId = buttonText,

                        };
                        // Checking a box selects its type and unchecks every other box, which
                        // fires their handlers; those see IsChecked false and only update the
                        // footer. Unchecking a box leaves currentTicketType unchanged.
                        checkbox.IsCheckedChanged += (object sender, TappedEventArgs evt) =>
                        {
                            if (checkbox.IsChecked)
                            {
                                currentTicketType = checkbox.IsChecked ? ticketType : null;

                                foreach (Checkbox c in checkboxList)
                                {
                                    if (c != checkbox)
                                    {
                                        c.IsChecked = false;
                                    }
                                }
                            }
                            HandleCheckboxTap();
                        };
                        checkboxList.Add(checkbox);

                        StackLayout separatorLayout = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            WidthRequest = 200,
                        };
                        BoxView separator = new BoxView
                        {
                            Color = Constants.DarkGrayColor,
                            HeightRequest = 1,
                            WidthRequest = 200,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            CornerRadius = 2,
                        };

                        l.Children.Add(customButton);
                        r.Children.Add(checkbox);
                        separatorLayout.Children.Add(separator);
                        // The button goes in the wide column 0 and the checkbox in the narrow
                        // column 1.
                        ticketGrid.Children.Add(l, 0, 0);
                        ticketGrid.Children.Add(r, 1, 0);
                        layout.Children.Add(ticketGrid);
                        // Each row is followed by its own one-unit-high separator line.
                        layout.Children.Add(separatorLayout);
                    }
                }
            }
            else
            {
                Singleton<NavigationService>.Current.GoBack();
            }
        }

        /// <summary>
        /// Does nothing until a type has been selected.
        /// </summary>
        public void HandleOkButton()
        {
            if (currentTicketType != null)
            {
                if (currentTicketType.config_type == "REQ")
                {
                    CreateTicket(currentTicketType);
                }
                else
                {
                    CallBot(currentTicketType.config_message);
                }
            }
        }

        /// <summary>
        /// The footer gets true when at least one checkbox is checked, and false otherwise.
        /// </summary>
        public void HandleCheckboxTap()
        {
            if (IsSomeCheckBoxEnabled())
            {
                Footer.TriggerOnCheckboxTapEvent(this, true);
            }
            else
            {
                Footer.TriggerOnCheckboxTapEvent(this, false);
            }
        }

        private bool IsSomeCheckBoxEnabled()
        {
            foreach (Checkbox checkbox in checkboxList)
            {
                if (checkbox.IsChecked)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One auto-height row and two star columns in a 4:1 ratio; for example, 500 units of width
        /// inside the 29 and 34 side margins split into 400 and 100.
        /// </summary>
        private Grid CreateGrid()
        {
            Grid ticketGrid = new Grid
            {
                Margin = new Thickness(29, 0, 34, 0)
            };

            ticketGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(value: 1, type: GridUnitType.Auto)
            });

            ticketGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(value: 4, type: GridUnitType.Star)
            });
            ticketGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(value: 1, type: GridUnitType.Star)
            });

            return ticketGrid;
        }

        /// <summary>
        /// Names longer than 32 characters are cut to 29, trailing spaces are removed, and "..." is
        /// added; for example, a 40-character name becomes at most 32 characters.
        /// </summary>
        private static string GetButtonText(TicketType ticketType)
        {
            if (ticketsType == null)
                return string.Empty;

            var maxLength = 32;
            var buttonText = ticketType.config_name.Trim();

            if (buttonText.Length > maxLength)
            {
                string result = buttonText.Substring(0, maxLength - 3).TrimEnd();
                return result + "...";
            }
            else
            {
                return buttonText;
            }
        }

        /// <summary>
        /// A missing type or config name shows the connection error instead of opening the creation
        /// view.
        /// </summary>
        private void CreateTicket(TicketType ticketType)
        {
            if (ticketType == null || string.IsNullOrEmpty(ticketType.config_name))
            {
                Singleton<MessagesService>.Current.ShowError(AppResources.ErrorDataConnection);
                return;
            }
            Singleton<NavigationService>.Current.NativateToView(new TicketCreationView(ticketType));
        }

        /// <summary>
        /// Passes the message to GoToChat on a new VirtualAgentViewModel on each call.
        /// </summary>
        private void CallBot(string message)
        {
            VirtualAgentViewModel virtualAgentViewModel = new VirtualAgentViewModel();
            virtualAgentViewModel.GoToChat(message);
        }

        /// <summary>
        /// Replaces the static list and assigns the backing field directly, so no
        /// ObservableTicketsType notification is raised.
        /// </summary>
        private async Task RefreshTicketTypeList()
        {
            ticketsType = await Singleton<DataService>.Current.GetTicketsType();
            observableTicketsType = new ObservableCollection<TicketType>(ticketsType);
        }

        /// <summary>
        /// Fetches only when the cache is empty and then rebuilds the collection from the result;
        /// the loading dialog is also hidden if the fetch throws.
        /// </summary>
        public async Task RefreshTypeOfTickets()
        {
            try
            {
                if (ticketsType == null || ticketsType.Count == 0)
                {
                    this.IsLoading = false;
                    _dialogService.ShowLoading(AppResources.Loading);
                    await RefreshTicketTypeList();
                    observableTicketsType = new ObservableCollection<TicketType>(ticketsType);
                    _dialogService.HideLoading();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _dialogService.HideLoading();
            }
        }
    }
}
