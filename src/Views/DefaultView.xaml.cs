/*
 * Code-behind for a sign-in page that wires its buttons to sign-in, a virtual agent and a
 * forgotten-password browser page. Sign-in gets a directory token, then uses its account id and
 * access token to load user info, and success is kept in a static flag that stops later attempts.
 * Whenever an attempt runs, it ends by moving to the main view, whether or not sign-in worked.
 */
using Acr.UserDialogs;
using Sollalin.CustomControls;
using Sollalin.General;
using Sollalin.Localization;
using Sollalin.Resources;
using Sollalin.Services;
using Sollalin.ViewModels;
using Sollalin.Views;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultView : CustomPage
    {
        /// <summary>
        /// Static, so it is shared by every instance of this page; once true, Authenticate does
        /// nothing.
        /// </summary>
        public static bool Authenticated { get; set; } = false;
        private MainViewModel vm;

        private IUserDialogs _dialogService { get { return UserDialogs.Instance; } }

        private bool firstTime = true;

        public DefaultView()
        {
            vm = new MainViewModel();

            BindingContext = vm;

            InitializeComponent();

            LoginControl.Clicked += DoLogin_Clicked;
            VirtualAgentControl2.Clicked += VirtualAgent_Clicked;
            ForgetPassword.Clicked += ForgetPassword_Clicked;
        }

        public async void Authenticate()
        {
            if (Authenticated == false)
            {
                // The loading dialog is shown only off iOS, but HideLoading below runs on every
                // platform.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    _dialogService.ShowLoading(AppResources.Loading);
                }

                AuthenticationResult             result = null;
                result = await Singleton<ActiveDirectoryService>.Current.GetAuthentication();

                if (result != null)
                {
                    var user = (result as AuthenticationResult).UserInfo.DisplayableId;
                    var isUserInfoSuccess = await Singleton<DataService>.Current.GetUserInfo((string)user, (result as AuthenticationResult).AccessToken);
                    // On failure the directory cache is cleared and an error is shown;
                    // Authenticated stays false, so pressing login again retries.
                    if (!isUserInfoSuccess)
                    {
                        Singleton<ActiveDirectoryService>.Current.RemoveAllCache();
                        await Singleton<MessagesService>.Current.ShowErrorAsync(AppResources.LoginError);

                    }
                    else
                    {
                        Authenticated = true;
                    }
                }

                // Reached even when no token came back or the user info lookup failed.
                App.Instance.GoToMainView();

                _dialogService.HideLoading();
            }
        }

        private void VirtualAgent_Clicked(object sender, EventArgs e)
        {
            vm.GoToVirtualAgent();
        }

        private void ForgetPassword_Clicked(object sender, EventArgs e)
        {
            Singleton<NavigationService>.Current.NativateToView(new WebBrowserView());
        }

        void DoLogin_Clicked(object sender, EventArgs e)
        {
            Authenticate();
        }
    }
}
