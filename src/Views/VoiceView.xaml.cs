/*
 * Code-behind for a voice page that binds a VoiceViewModel, gives it the page, the sound-wave
 * control and the microphone flag when the page appears, and cancels it when the page disappears.
 * Tapping the microphone flips the flag, swaps the icon and tells the view model, while showing
 * help mutes the microphone and hiding help restores the flag's state.
 */
using Sollalin.CustomControls;
using Sollalin.ViewModels;
using Sollalin.General;
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Sollalin.Resources;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoiceView : CustomPage
    {
        private IUserDialogs _dialogService => UserDialogs.Instance;

        VoiceViewModel _vm = new VoiceViewModel();

        string micOn = "microfono1";
        string micOff = "microfono2";
        bool isMicOn;

        public VoiceView()
        {
            InitializeComponent();
            BindingContext = _vm;
            // Starts on, so the first SetVariables call in OnAppearing passes true.
            isMicOn = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // GetContact runs on a thread-pool task that is not awaited, so the page goes on
            // without waiting for it.
            Task.Run(() => FooterControl.GetContact());
            FooterControl.UpdateReportVisibility();

            _vm.SetVariables(this, SoundWaveControl, isMicOn);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _vm.Cancel();
        }

        protected async void OnHelpTapped(object sender, EventArgs e)
        {
            _dialogService.ShowLoading(AppResources.Loading);
            var responseText = await VoiceViewModel.GetHelpDeskText();
            ShowHelp(responseText);

            _dialogService.HideLoading();
        }
        protected void OnX_Tapped(object sender, EventArgs e)
        {
            HideHelp();
        }
        void ShowHelp(string help)
        {
            // Null or empty help text leaves the overlay hidden and the microphone as it was.
            if (string.IsNullOrEmpty(help))
            {
                return;
            }
            _vm.MicrophoneToggle(false);
            HelpLayout.IsVisible = true;
            HelpLabel.Text = help;
        }
        void HideHelp()
        {
            // Restores the user's own choice rather than forcing the microphone on, since ShowHelp
            // never changes isMicOn.
            _vm.MicrophoneToggle(isMicOn);
            HelpLayout.IsVisible = false;
        }

        protected void OnMicrophoneTapped(object sender, EventArgs e)
        {
            isMicOn = !isMicOn;
            MicroponeToggle.Source = isMicOn ? ImageSource.FromFile(micOn) : ImageSource.FromFile(micOff);
            
            _vm.MicrophoneToggle(isMicOn);

        }
    }
}
