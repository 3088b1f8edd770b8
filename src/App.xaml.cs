/*
 * Sets up the Xamarin.Forms app. On construction it stores itself in a static Instance, starts
 * AppCenter analytics and crash reporting, applies a logged-in user's preferred language, shows
 * the main view and, on iOS, hooks push token refresh. LogOut clears caches, user and contact
 * data, the cloud user record and cached tickets, and resets the culture to the device's before
 * rebuilding the main view. Shared state lives in Singleton services and in static fields of views
 * and view models.
 */
using System;
using Xamarin.Forms;
using Sollalin.Services;
using Sollalin.Views;
using Acr.UserDialogs;
using Plugin.FirebasePushNotification;
using System.Threading.Tasks;
using Sollalin.Resources;
using System.Globalization;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Sollalin.ViewModels;
using Sollalin.Models;
using System.Collections.Generic;

namespace Sollalin
{
	public partial class App : Application
	{

		/// <summary>
		/// Static handle set in the constructor so other code can reach this app, for example to
		/// call LogOut.
		/// </summary>
		public static App Instance;
		IUserDialogs _dialogService => UserDialogs.Instance;

		public App()
		{
			Instance = this;
            InitializeComponent();
            AppCenter.LogLevel = LogLevel.None;
            AppCenter.Start("android={Your Android App secret here};" +
                  "uwp={Your UWP App secret here};" +
                  "ios={Your iOS App secret here}",
                  typeof(Analytics), typeof(Crashes));
            // Culture is applied only when a user is stored, and before GoToMainView so the first
            // page is built in that language.
            if (Singleton<DataService>.Current.IsUserLogged())
            {
                Singleton<GeolocalizationService>.Current.SetCultureInfo(Singleton<DataService>.Current.User.preferred_language);
            }
			GoToMainView();
            SetPushIOS();
		}

		/// <summary>
		/// Being async void, callers cannot await it; the loading dialog covers the await on
		/// RemoveCloudUserData.
		/// </summary>
		public async void LogOut()
		{
            _dialogService.ShowLoading(AppResources.Loading);
            Singleton<ActiveDirectoryService>.Current.RemoveAllCache();
			Singleton<CacheService>.Current.ClearCache();
			Singleton<DataService>.Current.User = null;
			Singleton<DataService>.Current.Contact = null;
			Singleton<FirebaseCloudService>.Current.UnsubscribeFromTopic("all");
            await Singleton<DataService>.Current.RemoveCloudUserData();
            // A fresh chat id keeps the next session from reusing the previous one.
            Singleton<DataService>.Current.chatId = Guid.NewGuid();
            // Returns the app culture to the device's current culture.
            Singleton<GeolocalizationService>.Current.SetCultureInfo(CultureInfo.CurrentCulture.Name);
            MainView.Authenticated = false;
            ReportViewModel.ticketsType = new List<TicketType>();
            // Null-conditional because no ticket view model may exist yet.
            TicketViewModel.Instance?.Tickets.Clear();
            _dialogService.HideLoading();
			// Rebuilds navigation from a new MainView, dropping the old page stack.
			GoToMainView();



		}

		private static void SetPushIOS()
        {
            // Handlers are registered only on iOS; received and opened notifications are ignored.
            if (Device.RuntimePlatform == "iOS")
            {
                CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
                {
                    Singleton<CacheService>.Current.StoreToken(p.Token);
                    // The token is cached before the upload starts on a background task.
                    Task.Run(() => Singleton<DataService>.Current.PostCloudUserData());
                };

                CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                };

                CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
                {
                };
            }
        }

        public bool CheckInternetConnection()
        {
            var current = Xamarin.Essentials.Connectivity.NetworkAccess;
            // Only full Internet access counts; limited or local-only access returns false.
            return current == Xamarin.Essentials.NetworkAccess.Internet;
        }


		public void GoToMainView()
		{
            var mv = new MainView();
            // MainPage becomes whatever the navigation service wraps the view in.
            MainPage = Singleton<NavigationService>.Current.SetNavigation(mv);
		}

        protected override void OnStart(){}

        protected override void OnSleep(){}

        protected override void OnResume(){}

	}
}
