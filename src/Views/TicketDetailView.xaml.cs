using Sollalin.Models;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    /// <summary>
    /// One ticket's details, bound to the ticket itself.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDetailView : CustomControls.CustomPage
    {
        public TicketDetailView(Ticket ticket)
        {
            InitializeComponent();
            BindingContext = ticket;
        }
    }
}
