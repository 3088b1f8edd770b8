#pragma warning disable 1591

using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sollalin.CustomControls {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Footer : Xamarin.Forms.ContentView {

		public Footer()
		{
			InitializeComponent();

			_reportRowHeight = GridInstance.RowDefinitions[0].Height;

			ContactusBtn.Clicked += OnContactUs;
			ReportBtn.Clicked += OnReportBtn;
			ReportViewButton.Clicked += TriggerTapOkButtonEvent;
			// The static event holds this footer only weakly, so a page that is gone can be freed;
			// its handler then takes itself off at the next event.
			var footer = new WeakReference<Footer>(this);
			OnCheckboxTap handler = null;
			handler = (source, enabled) =>
			{
				if (footer.TryGetTarget(out var target))
					target.SetEnableDisableOkButton(source, enabled);
				else
					Footer.OnCheckboxTapEvent -= handler;
			};
			Footer.OnCheckboxTapEvent += handler;
		}

		void SetEnableDisableOkButton(
			object source, bool enabled)
		{
			if (enabled)
			{
				ReportViewButton.IsEnabled = true;
				ReportViewButton.BackgroundColor = General.Constants.BackgroundButtonColor;
				ReportViewButton.TextColor = Color.White;
			}
			else
			{
				ReportViewButton.IsEnabled = false;
				ReportViewButton.BackgroundColor = General.Constants.Celestito;
				ReportViewButton.TextColor = Color.White;
			}

		}

		public delegate void OnTapOkButton();
		public static event OnTapOkButton OnTapOkButtonTriggered;

		public static void TriggerTapOkButtonEvent(object source, EventArgs args)
		{
			if (Footer.OnTapOkButtonTriggered != null)
				Footer.OnTapOkButtonTriggered();
		}

		public delegate void OnCheckboxTap(object source, bool enable);
		public static event OnCheckboxTap OnCheckboxTapEvent;
		
		public static void TriggerOnCheckboxTapEvent(object source, bool enable)
		{
			if (Footer.OnCheckboxTapEvent != null)
				Footer.OnCheckboxTapEvent(source, enable);
		}




		public static readonly BindableProperty ReportBtnVisibleProperty =
			BindableProperty.Create(
				nameof(ReportBtnVisible), typeof(bool), typeof(Footer), true,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
					(bindable as Footer).UpdateReportVisibility();
				});

		public static readonly BindableProperty TicketTypeButtonVisibleProperty =
			BindableProperty.Create(
				nameof(TicketTypeButtonVisible), typeof(bool), typeof(Footer), true,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
					(bindable as Footer).UpdateReportVisibility();
				});

		public bool ReportBtnVisible
		{
			get => (bool)GetValue(ReportBtnVisibleProperty);
			set => SetValue(ReportBtnVisibleProperty, value);
		}

		public bool TicketTypeButtonVisible
		{
			get => (bool)GetValue(TicketTypeButtonVisibleProperty);
			set => SetValue(TicketTypeButtonVisibleProperty, value);
		}

		public Button GetTicketTypeButton
		{
			get => ReportViewButton;
			set => ReportViewButton = value;
		}
		
		GridLength _reportRowHeight;
		
		public void UpdateReportVisibility()
		{
			ReportBtn.IsVisible = ReportBtnVisible;
			ReportViewButton.IsVisible = TicketTypeButtonVisible;
			if (Services.Singleton<Services.DataService>.Current.User == null)
			{
				ReportBtn.IsVisible = false;
			}
			GridInstance.RowDefinitions[0].Height = ReportBtnVisible || TicketTypeButtonVisible ? _reportRowHeight : 0;
		}

		public async Task GetContact()
		{
			if (Services.Singleton<Services.DataService>.Current.Contact == null)
			{
				await Services.Singleton<Services.DataService>.Current.GetContact();
			}
		}

		public async void OnContactUs(object sender, EventArgs e)
		{
			string phoneNumber = Services.Singleton<Services.DataService>.Current.Contact?.phoneNumber;
			if (string.IsNullOrEmpty(phoneNumber))
			{
				await GetContact();
				phoneNumber = Services.Singleton<Services.DataService>.Current.Contact?.phoneNumber;
			}
			if (Services.Singleton<Services.DataService>.Current.Contact != null
			    && !string.IsNullOrEmpty(phoneNumber))
			{
				string descriptionContact = Services.Singleton<Services.DataService>.Current.Contact.description;

				bool response = await Services.Singleton<Services.MessagesService>.Current.
					ConfirmAsync(String.Format(Sollalin.Resources.AppResources.PhoneCallQuestion,
					                           phoneNumber), descriptionContact);
				if (response)
				{
					Services.Singleton<Services.PhoneCallService>.Current.MakeCall(phoneNumber);
				}
			}
			else
				Services.Singleton<Services.MessagesService>.Current.ShowError(
					Sollalin.Resources.AppResources.ErrorPhoneCall);
		}

		public void OnReportBtn(object sender, EventArgs e){
			Services.Singleton<Services.NavigationService>.Current.NativateToView(new Views.ReportView());
		}

    }
}
#pragma warning restore 1591
