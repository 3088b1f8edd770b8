/*
 * Footer for the support ticket screen, with a report button whose visibility and color are
 * bindable and a contact-us handler that offers a phone call. Visibility changes go through
 * UpdateReportVisibility, which also hides the button when DataService has no User and sets the
 * first grid row's height. The constructor saves that row's XAML height so it can be restored
 * later. A report click asks the enclosing TicketCreationView's view model to check the current
 * ticket.
 */
using System;
using System.Threading.Tasks;
using Sollalin.General;
using Sollalin.Resources;
using Sollalin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterControlForTicket : ContentView
    {
        #region Properties

        /// <summary>
        /// The callback fires only when the value actually changes, so the default of true never
        /// triggers it and the initial layout comes from the XAML.
        /// </summary>
        public static readonly BindableProperty ReportBtnVisibleProperty = BindableProperty.Create(propertyName: "ReportBtnVisible", returnType: typeof(bool), declaringType: typeof(FooterControlForTicket),
            defaultValue: true, defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as FooterControlForTicket).UpdateReportVisibility();
            });

        public bool ReportBtnVisible
        {
            set { SetValue(ReportBtnVisibleProperty, value); }
            get { return (bool)GetValue(ReportBtnVisibleProperty); }
        }

        /// <summary>
        /// Height of grid row 0 as defined in XAML, used to restore the row when the button becomes
        /// visible again after being collapsed to 0.
        /// </summary>
        Xamarin.Forms.GridLength reportRowHeight;

        public void UpdateReportVisibility()
        {
            ReportBtn.IsVisible = ReportBtnVisible;

            if (Singleton<DataService>.Current.User == null)
                ReportBtn.IsVisible = false;

            // Row height follows ReportBtnVisible only, so when User is null the button is hidden
            // but its row keeps reportRowHeight.
            GridInstance.RowDefinitions[0].Height = ReportBtnVisible ? reportRowHeight : 0;
        }

        public static readonly BindableProperty ReportBtnColorProperty = BindableProperty.Create(propertyName: "ReportBtnColor", returnType: typeof(Color), declaringType: typeof(FooterControlForTicket),
            defaultValue: Color.Blue, defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as FooterControlForTicket).UpdateReportColor();
            });

        public Color ReportBtnColor
        {
            set { SetValue(ReportBtnColorProperty, value); }
            get { return (Color)GetValue(ReportBtnColorProperty); }
        }

        public void UpdateReportColor()
        {
            var color = ReportBtnColor;
            ReportBtn.BackgroundColor = color;
        }

        #endregion

        #region Methods
        // Criado na tela de Ticket de suporte
        public FooterControlForTicket()
        {
            InitializeComponent();
            // Must come after InitializeComponent, since the rows exist only then, and before any
            // visibility change overwrites the height.
            reportRowHeight = GridInstance.RowDefinitions[0].Height;
            ReportBtn.Clicked += OnReportBtn;
        }

        public async Task GetContact()
        {
            if (Singleton<DataService>.Current.Contact == null)
                await Singleton<DataService>.Current.GetContact();
        }

        public async void OnContactUs(object sender, EventArgs e)
        {

            // If Contact or its phoneNumber is missing, the contact is loaded once and the number
            // is read again. If it is still empty, an error is shown instead of the prompt.
            var number = Singleton<DataService>.Current.Contact?.phoneNumber;
            if (string.IsNullOrEmpty(number))
            {
                await GetContact();
                number = Singleton<DataService>.Current.Contact?.phoneNumber;
            }

            if (Singleton<DataService>.Current.Contact != null && !string.IsNullOrEmpty(number))
            {
                var description = Singleton<DataService>.Current.Contact.description;
                // The number fills the PhoneCallQuestion format and the contact description
                // becomes the message. MakeCall runs only if the user confirms.
                if (await Singleton<MessagesService>.Current.ConfirmAsync(
                        string.Format(AppResources.PhoneCallQuestion, number), message: description))
                {
                    Singleton<PhoneCallService>.Current.MakeCall(call_number: number);
                }
            }
            else
            {
                Singleton<MessagesService>.Current.ShowError(message: AppResources.ErrorPhoneCall);
            }
        }

        public void OnReportBtn(object sender, EventArgs e)
        {
            // This expects the control to sit exactly two levels below a TicketCreationView, since
            // the cast result is used without a check.
            var parent = this.Parent.Parent as Sollalin.Views.TicketCreationView;
            parent._vm.CheckCurrentTicket(true);
        }

        #endregion

    }
}
