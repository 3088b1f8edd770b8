/*
 * Builds a ticket form from the config_input list of a TicketType, tracks whether required fields
 * are filled, and submits the entered values as a hand-built JSON body. createContent fills
 * contentStack with one label, one Entry or Picker and one spacer per input. Each field is tagged
 * by ClassId and carries its field name as BindingContext. Losing focus on a field runs
 * updateButtonColor, which validates through CheckCurrentTicket. CheckCurrentTicket(true)
 * validates and then calls SubmitCurrentTicket, which posts through DataService and closes page.
 * The caller must set contentStack, FooterControl and page before building or checking.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Sollalin.General;
using Sollalin.Models;
using Sollalin.Resources;
using Sollalin.Services;
using Sollalin.CustomControls;
using Xamarin.Forms;

namespace Sollalin.ViewModels {
	public class TicketCreationViewModel : ViewModel
	{
		private IUserDialogs _dialogService => UserDialogs.Instance;

		public Xamarin.Forms.Page page { get; set; }

		/// <summary>
		/// Public backing field; assigning it directly skips the HandlePropertyChanged notification
		/// that the property raises.
		/// </summary>
		public TicketType _currentTicket;
		public TicketType CurrentTicket {
			get { return _currentTicket; }
			set { _currentTicket = value; HandlePropertyChanged("CurrentTicket"); }
		}

		public StackLayout contentStack;
		public FooterControlForTicket FooterControl;
		public string PageTitle => AppResources.Ticket;

		/// <summary>
		/// Reads CurrentTicket, so it needs a ticket to be set.
		/// </summary>
		public string PageDescription => CurrentTicket.DisplayDescription.ToUpper();



		public TicketCreationViewModel(TicketType ticket)
		{
			CurrentTicket = ticket;
		}

		/// <summary>
		/// With Submit false this only reports validity and shows no "incomplete" message;
		/// updateButtonColor relies on that on every focus loss.
		/// </summary>
		public bool CheckCurrentTicket(bool Submit = false)
		{
			bool validForm = true;
			var ticket = CurrentTicket; 
			
			// This error is shown even when Submit is false, so a ticket without config_api raises
			// it on each field's focus loss.
			if(ticket == null || string.IsNullOrEmpty(ticket.config_api)) {
				Singleton<MessagesService>.Current.ShowError(AppResources.ErrorDataConnection);
				return false;
			}
			
			var stack = contentStack.Children;
			// The body is built by hand as a JSON object; every pair is followed by ", ", and the
			// last separator is trimmed before the closing brace.
			string body = "{ ";

			foreach (var i in stack)
			{
				// Labels get a null BindingContext in createContent; fields are picked out only by
				// their ClassId tags.
				if (i.BindingContext != null)
				{
					if (i.ClassId == "Entry" || i.ClassId == "EntryRequired")
					{
						var entry = (Entry)i;
						// JsonConvert.ToString quotes and escapes both sides: for key email and
						// text a"b, this appends "email" : "a\"b", .
						body += JsonConvert.ToString(entry.BindingContext.ToString()) + " : " + JsonConvert.ToString(entry.Text) + ", ";
						if (i.ClassId == "EntryRequired" && string.IsNullOrEmpty(entry.Text))
						{
							validForm = false;
						}
					}

					if (i.ClassId == "Picker" || i.ClassId == "PickerRequired")
					{
						var p = (Picker)i;
						body += JsonConvert.ToString(p.BindingContext.ToString()) + " : " + JsonConvert.ToString(p.SelectedItem?.ToString()) + ", ";
						// A hidden required picker does not block the form, although its value is
						// still written to the body.
						if (i.ClassId == "PickerRequired" && p.SelectedItem == null && p.IsVisible)
						{
							validForm = false;
						}
					}

				}
			}
			// Removes the trailing ", "; with no fields "{ " becomes "{" and then "{ }".
			body = body.TrimEnd(',', ' ') + " }";

			if (!validForm)
			{
				if (Submit) {
					Singleton<MessagesService>.Current.ShowError (AppResources.FormIncomplete);
				}
				return false;
			}

			if (Submit)
			{
				SubmitCurrentTicket(body, ticket);
			}

			return true;
		}

		/// <summary>
		/// Validates again without Submit, which avoids looping back here; the body built by the
		/// caller is sent unchanged.
		/// </summary>
		public async void SubmitCurrentTicket(string body, TicketType ticketType)
		{
			if (!CheckCurrentTicket())
			{
				return;
			}

			_dialogService.ShowLoading();

			Ticket ticket = await Singleton<DataService>.Current.CreateTicket(ticketType.config_api, ticketType.config_id, body);

			_dialogService.HideLoading();
			// Success needs a non-empty ticket number. Otherwise the loading dialog closes and the
			// page stays, with no message.
			if (ticket != null && !string.IsNullOrEmpty(ticket.number))
			{
				ticket.state = ticket.state.ToUpperInvariant();
				ticket.stateColor = "#00B0DB";
				// Index 0 places the new ticket first in the list.
				TicketViewModel.AddTicket(ticket, 0);
				await Singleton<MessagesService>.Current.ShowSuccessAsync(string.Format(AppResources.SuccessCreateRequest, ticket.number));	
				Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(page);
			}
		}

		public void createContent()
		{
			// Rebuilding from scratch keeps the one label, one field, one spacer sequence for each
			// input.
			contentStack.Children.Clear();
			if (CurrentTicket.config_input != null)
			{
				foreach (var config_input in CurrentTicket.config_input)
				{
					string name;
					if (config_input.mandatory)
					{
						name = config_input.display_name + " *";
					}
					else
					{
						name = config_input.display_name;
					}
					Label myLabel = new Label
					{
						FontSize = 14,
						TextColor = Constants.OtroTonoDeNegroMas,
						FontFamily = (Device.RuntimePlatform == "Android") ? "Barlow-SemiBold.ttf#Barlow-SemiBold" : "Barlow-SemiBold",
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Start,
						HorizontalTextAlignment = TextAlignment.Start,
						VerticalTextAlignment = TextAlignment.Start,
						LineBreakMode = LineBreakMode.WordWrap,
						Text = name.ToUpper()
					};
					myLabel.BindingContext = null;
					contentStack.Children.Add(myLabel);

					// Inputs with no preset values become free-text entries, and the rest become
					// pickers below.
					if (config_input.values.Length == 0)
					{
						String fieldType;
						if (config_input.mandatory)
						{
							fieldType = "EntryRequired";
						}
						else
						{
							fieldType = "Entry";
						}

						// BindingContext holds the field name, which CheckCurrentTicket uses as
						// the JSON key.
						var entry = new CustomEntryForm
						{
							
							Placeholder = config_input.placeholder + ((config_input.mandatory) ? " *" : ""),
							PlaceholderColor = Color.Gray,
							Keyboard = Keyboard.Email,
							FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
							TextColor = Color.Black,
							BackgroundColor = Color.White,
							Text = config_input.default_value,
							BindingContext = config_input.name,
							ClassId = fieldType
						};

						entry.Focused += (object s, FocusEventArgs e) => {
							myLabel.TextColor = Constants.BackgroundButtonColor;
						};

						entry.Unfocused += (object s, FocusEventArgs e) => {
							myLabel.TextColor = Constants.OtroTonoDeNegroMas;
							// Refreshes the footer button after each edit.
							updateButtonColor();
						};

						contentStack.Children.Add(entry);
					}

					if (config_input.values.Length != 0)
					{
						String fieldType;
						if (config_input.mandatory)
						{
							fieldType = "PickerRequired";
						}
						else
						{
							fieldType = "Picker";
						}

						var Picker = new CustomPiker
						{
							StyleId = config_input.name,
							Title = config_input.placeholder + ((config_input.mandatory) ? " *" : ""),
							FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
							TextColor = Color.Black,
							BackgroundColor = Color.White,
							ItemsSource = config_input.values.ToList(),
							BindingContext = config_input.name,
							ClassId = fieldType
						};

						if (!string.IsNullOrEmpty(config_input.default_value)) {
							// If the default is not in values, IndexOf yields -1 and no item is
							// selected.
							Picker.SelectedIndex = Picker.ItemsSource.IndexOf(config_input.default_value);
						}

						// Only ticket type "4" wires the region picker to show or hide the
						// "unidades_sollalin" field.
						if (CurrentTicket.config_id == "4" && config_input.name == "select_region") {
							Picker.SelectedIndexChanged += OnRegionChanged;
						}

						Picker.Focused += (object s, FocusEventArgs e) => {
							myLabel.TextColor = Constants.BackgroundButtonColor;
						};

						Picker.Unfocused += (object s, FocusEventArgs e) => {
							myLabel.TextColor = Constants.OtroTonoDeNegroMas;
							updateButtonColor();
						};

						contentStack.Children.Add(Picker);
					}

					contentStack.Children.Add(new StackLayout
					{
						Margin = 0,
						Padding = 0,
						HeightRequest = 7,
						BackgroundColor = Color.Transparent
					});
				}
			}
		}

		//Activa o desactiva el boton SIGUIENTE en cada campo cuando es llenado o no
		public void updateButtonColor()
		{
			// The button colour reflects whether every visible required field is filled.
			if (CheckCurrentTicket())
			{
				FooterControl.ReportBtnColor = Constants.BackgroundButtonColor;
			}
			else
			{
				FooterControl.ReportBtnColor = Constants.Celestito;
			}
		}

		private void OnRegionChanged(object sender, EventArgs e) {
			Picker selectedRegion = (Picker)sender;
			string regionValue = selectedRegion.SelectedItem.ToString();
			// Finds the field through the StyleId that createContent sets to the input name.
			View unidadesPicker = contentStack.Children.Where(el => el.StyleId == "unidades_sollalin").First();
			// Region "br" shows the field; any other value hides it, which also exempts it from
			// the required check.
			if (regionValue == "br") {
				unidadesPicker.IsVisible = true;
			} else {
				unidadesPicker.IsVisible = false;
			}
		}
	}
}
