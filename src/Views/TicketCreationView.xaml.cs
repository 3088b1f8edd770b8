/*
 * Shows a ticket-creation page for one ticket type, bound to a view model that keeps a reference
 * back to the page; on each appearance it hands the view model the footer and content stack, then
 * has it build the content.
 */
using System;
using Sollalin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketCreationView : CustomControls.CustomPage
    {
        public TicketCreationViewModel _vm;

        public TicketCreationView(Models.TicketType ticket)
        {
            InitializeComponent();
            _vm = new TicketCreationViewModel(ticket);
            _vm.page = this;
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            // Not awaited, so the content building below starts without waiting for the contact
            // lookup to finish.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await FooterControl.GetContact();
            });
            _vm.FooterControl = FooterControl;
            _vm.FooterControl.ReportBtnColor = General.Constants.Celestito;
            _vm.contentStack = ContentStack;
            _vm.createContent();
        }
    }
}
