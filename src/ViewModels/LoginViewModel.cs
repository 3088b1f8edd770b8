/*
 * Backs the login page. Username and Password raise change notifications, and LoginCommand runs
 * OnLogin. OnLogin rejects blank values, shows a loading dialog, and asks the data service for the
 * user info. It then either invokes DisplayInvalidLoginPrompt or opens the main view. The
 * constructor also starts a loop that waits for internet connectivity.
 */
using Acr.UserDialogs;
using Sollalin.Resources;
using Sollalin.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    class LoginViewModel : ViewModel
    {
        /// <summary>
        /// Both fields start non-empty, so OnLogin passes its blank check even if the user types
        /// nothing.
        /// </summary>
        private string username = "demo.user";
        private string password = "YOUR_PASSWORD";
        private IUserDialogs _dialogService => UserDialogs.Instance; //Since this is an interface, it is ok if we do not inject it.
        /// <summary>
        /// Set by the view; if it is left null, a failed login shows no prompt.
        /// </summary>
        public Action DisplayInvalidLoginPrompt;
        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                HandlePropertyChanged("Username");
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                HandlePropertyChanged("Password");
            }
        }

        public ICommand LoginCommand { get; protected set; }

        public LoginViewModel() : base()
        {
            LoginCommand = new Command(OnLogin);
            CheckConnectivity();
        }

        /// <summary>
        /// Checks again every 100 ms and shows a retry error each time; because it is async void,
        /// the constructor does not wait for it.
        /// </summary>
        public async void CheckConnectivity()
        {
            while (!App.Instance.CheckInternetConnection())
            {
                await System.Threading.Tasks.Task.Delay(100);
                await Singleton<MessagesService>.Current.ShowErrorAsync(AppResources.NoInternet, AppResources.Retry);
            }

        }

        public async void OnLogin()
        {
            // Values that contain only whitespace count as blank.
            if (username == null || password == null || username.Trim() == string.Empty || password.Trim() == string.Empty)
            {
                Singleton<MessagesService>.Current.ShowError(AppResources.ErrorDataLogin);
                return;
            }

            _dialogService.ShowLoading(AppResources.Loading);

            // The loading dialog is hidden on both outcomes, before the prompt is shown or the
            // main view opens.
            if (!(await Singleton<DataService>.Current.GetUserInfo(username, password)))
            {
                DisplayInvalidLoginPrompt?.Invoke();
                _dialogService.HideLoading();
            }
            else
            {
                _dialogService.HideLoading();
                App.Instance.GoToMainView();
            }            
        }

    }
}
