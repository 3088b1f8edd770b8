/*
 * Runs the home page. The constructor makes a MainViewModel as binding context, points a
 * VirtualAgentViewModel back at this page, and wires the login, virtual agent and info buttons.
 * Handlers animate buttons and then navigate through shared singleton services. Each time the page
 * appears it shows the build label, reloads home items, starts a background fetch of virtual agent
 * data if its url or token is empty, and rebuilds Android toolbar items after three seconds. The
 * static Authenticated flag decides whether sign-in runs.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Sollalin.CustomControls;
using Sollalin.Interfaces;
using Sollalin.ViewModels;
using Sollalin.Services;
using Microsoft.AppCenter.Crashes;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : CustomPage
    {
        MainViewModel vm;
        private bool firstTime = true;
        private VirtualAgentViewModel _virtualAgentViewModel;
        /// <summary>
        /// Static, so every MainView instance shares it. It is set only after the user info lookup
        /// succeeds, and once it is true Authenticate does nothing.
        /// </summary>
        public static bool Authenticated { get; set; }
        private IUserDialogs _dialogService => UserDialogs.Instance;

        private void ChatbotButton_Clicked(object sender, EventArgs e)
        {
            _virtualAgentViewModel.GoToChat("covid-19");
        }

        private void InfoAndResultsButton_Clicked(object sender, EventArgs e)
        {
            var webView = new WebBrowserView();
            webView.SetWebSource(Sollalin.Resources.AppResources.SollalinHomepage);
            Services.Singleton<NavigationService>.Current.NativateToView(webView);
        }

        public void refreshModelView()
        {
            vm.LoadHomeItems();
        }

        public MainView()
		{
			InitializeComponent();
			vm = new MainViewModel();
			_virtualAgentViewModel = new VirtualAgentViewModel();
			// The agent view model is given its hosting page here, before any button can call
			// GoToChat.
			_virtualAgentViewModel.page = this;
			BindingContext = vm;

			LoginControl.Clicked += DoLogin_Clicked;
			VirtualAgentControl2.Clicked += VirtualAgent_Clicked;
			InfoAndResultsButton.Clicked += InfoAndResultsButton_Clicked;
		}

        private async void AllTicketsImageButton_Clicked(object sender, EventArgs e)
        {
			// Grows the button by 20% and shrinks it back over 120 ms each, so navigation starts
			// only after the 240 ms pulse ends.
			await AllTicketsImageButton.ScaleTo(1.2, 120, Easing.CubicInOut);
			await AllTicketsImageButton.ScaleTo(1, 120, Easing.CubicInOut);
			MyRequests_Clicked(sender, e);
		}

		private async void CreateTicketImageButton_Clicked(object sender, EventArgs e)
		{
			await CreateTicketImageButton.ScaleTo(1.2, 120, Easing.CubicInOut);
			await CreateTicketImageButton.ScaleTo(1, 120, Easing.CubicInOut);
			OpenTicket_Clicked(sender, e);
		}

		public async Task GetContact()
		{
			// Loads the contact only when none is cached, so later calls reuse it.
			if (Services.Singleton<DataService>.Current.Contact == null)
				await Services.Singleton<DataService>.Current.GetContact();
		}

		public async void OnContactUs(object sender, EventArgs e)
		{
			string phoneNumber = Services.Singleton<DataService>.Current.Contact?.phoneNumber;
			string alternativePhoneNumber = "+55 (11)5550-0100";
			// An empty number triggers one load attempt. If there is still no contact or no number
			// afterwards, the else branch shows the phone error.
			if (string.IsNullOrEmpty(phoneNumber))
			{
				await GetContact();
				phoneNumber = Services.Singleton<DataService>.Current.Contact?.phoneNumber;
			}
			if (Services.Singleton<DataService>.Current.Contact != null && !string.IsNullOrEmpty(phoneNumber))
			{
				string title = Services.Singleton<DataService>.Current.Contact.description;
				// The resource format receives the fetched number as {0} and the fixed alternative
				// number as {1}.
				string message = string.Format(Sollalin.Resources.AppResources.PhoneCallQuestion, phoneNumber, alternativePhoneNumber);
				if (await Services.Singleton<MessagesService>.Current.ConfirmAsync(message, title))
				{
					Services.Singleton<PhoneCallService>.Current.MakeCall(phoneNumber);
				}
			} else
			{
				Services.Singleton<MessagesService>.Current.ShowError(Sollalin.Resources.AppResources.ErrorPhoneCall);
			}
		}

        protected override async void OnAppearing()
        {
            // A failed version lookup is reported and logged, but the rest of the appearance logic
            // still runs.
            try
            {
                string appVersion = DependencyService.Get<IAppVersion>().GetBuild();
                // Builds that are not production get a "Dev. " prefix, so build 42 shows "Dev.
                // 42".
                if (DependencyService.Get<IBuildMode>().IsProd() == false)
                {
                    VersionLabel.Text = "Dev. " + appVersion.ToString();
                }else{
                    VersionLabel.Text = appVersion.ToString();
                }
                
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("Version error: " + ex.Message);
            }

            base.OnAppearing();
            await GetData();
            if (string.IsNullOrEmpty(DataService.VirtualAgentDataUrl) || string.IsNullOrEmpty(DataService.VirtualAgentDataToken))
            {
                // The fetch runs on an unawaited thread pool task, so the page carries on without
                // waiting for the agent data.
                _ = Task.Run(async () =>
                {
                    return await Services.Singleton<DataService>.Current.GetVirtualAgentData();
                });
            }
            await loadLogoutIcon();
        }

        async Task loadLogoutIcon()
        {
            // The toolbar is rebuilt three seconds after appearing and only on Android. Other
            // platforms just wait.
            await Task.Delay(3000);
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                ClearToolbarItems();
                SetToolbarItems();
            }
        }

        async Task GetData()
		{
			refreshModelView();
		}

		public async void Authenticate()
		{
			if (Authenticated == false)
            {
                // Both grids are hidden and the loading indicator is shown while sign-in runs.
                GeneralGrid.IsVisible = false;
                GeneralGridNotLoggedIn.IsVisible = false;
                vm.IsLoading = true;
                AuthenticationResult result = null;
                result = await Services.Singleton<ActiveDirectoryService>.Current.GetAuthentication();
                if (result != null)
                {
                    var email = result.UserInfo.DisplayableId;
                    // If the user info lookup fails, the authentication cache is cleared and an
                    // error is shown, and Authenticated stays false.
                    if (await Services.Singleton<DataService>.Current.GetUserInfo(email, result.AccessToken) == false)
                    {
                        Services.Singleton<ActiveDirectoryService>.Current.RemoveAllCache();
                        await Services.Singleton<MessagesService>.Current.ShowErrorAsync(Sollalin.Resources.AppResources.LoginError);
                    }
                    else
                    {
                        Authenticated = true;
                    }
                }
                // Runs whether sign-in succeeded, failed or returned null. Only GeneralGrid is
                // made visible again, and GeneralGridNotLoggedIn stays hidden.
                GeneralGrid.IsVisible = true;
                vm.IsLoading = false;
                App.Instance.GoToMainView();
            }
        }
        private void Notifications_Clicked(object sender, EventArgs e){
        }

        void MyRequests_Clicked(object sender, EventArgs e)
        {
            vm.GoToRequests();
        }

        void OpenTicket_Clicked(object sender, EventArgs e)
        {
            Services.Singleton<NavigationService>.Current.NativateToView(new ReportView());
        }
        async void VirtualAgent_Clicked(object sender, EventArgs e)
        {
			await bigYellowButton.ScaleTo(1.2, 120, Easing.CubicInOut);
			await bigYellowButton.ScaleTo(1, 120, Easing.CubicInOut);
            _virtualAgentViewModel.GoToChat(string.Empty);
        }
         
        void ForgetPassword_Clicked(object sender, EventArgs e)
        {
            Services.Singleton<NavigationService>.Current.NativateToView(new WebBrowserView());
        }

        void DoLogin_Clicked(object sender, EventArgs e)
        {
            // Authenticate is async void, so this handler returns before sign-in finishes.
            Authenticate();
        }

    }
}
