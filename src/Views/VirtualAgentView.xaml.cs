/*
 * Code-behind for a page that builds its own view model, gives it a reference back to the page and
 * binds to it. Its two buttons hand off to the view model's navigation to the voice view or to the
 * chat. Each time the page appears, it refreshes the footer and, if the shared virtual agent data
 * is incomplete, fetches it in the background.
 */
using System;
using System.Threading.Tasks;
using Sollalin.CustomControls;
using Sollalin.Localization;
using Sollalin.Models;
using Sollalin.Services;
using Sollalin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualAgentView : CustomPage
    {
        private VirtualAgentViewModel _virtualAgentViewModel;
        public VirtualAgentView()
        {
            InitializeComponent();
            _virtualAgentViewModel = new VirtualAgentViewModel();
            _virtualAgentViewModel.page = this;
            BindingContext = _virtualAgentViewModel;
            VoiceActivationButton.Clicked += VoiceActivation_Clicked;
            ChatbotButton.Clicked += ChatbotButton_Clicked;
        }

        protected override void OnAppearing()
        {
            // Not awaited, so the page shows without waiting for the contact lookup.
            Task.Run(() => FooterControl.GetContact());
            FooterControl.UpdateReportVisibility();

            // A missing URL or a missing token triggers the fetch, so it repeats on every
            // appearance until both are set.
            if (string.IsNullOrEmpty (DataService.VirtualAgentDataUrl) || string.IsNullOrEmpty(DataService.VirtualAgentDataToken) )
            {

                Task.Run(async () => await Singleton<DataService>.Current.GetVirtualAgentData());
            }           
        }

        private void VoiceActivation_Clicked(object sender, EventArgs e)
        {
            _virtualAgentViewModel.GoToVoiceView();
        }

        private void ChatbotButton_Clicked(object sender, EventArgs e)
        {
            _virtualAgentViewModel.GoToChat(string.Empty);
        }
    }
}
