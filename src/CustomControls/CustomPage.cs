/*
 * Base content page that sets the back button title, consumes the hardware back press on UWP and
 * builds a logout toolbar item. The constructor calls SetToolbarItems, which does nothing until a
 * user is signed in. Otherwise it rebuilds the items on the main thread, and only a page whose
 * runtime type is named MainView gets the logout item. That item asks for confirmation before
 * logging out.
 */
using System;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Sollalin.General;
using Sollalin.Resources;
using Sollalin.Services;

namespace Sollalin.CustomControls
{
    public class CustomPage : ContentPage
    {
        public Action CustomBackButtonAction { get; set; }

        public CustomPage() : base()
        {
            SetToolbarItems();
            NavigationPage.SetBackButtonTitle(this, AppResources.Back);
        }

        protected override bool OnBackButtonPressed()
        {
            // On UWP, returning true marks the press as handled, so the page never goes back this
            // way; elsewhere, false lets the platform's default back navigation run.
            if (Device.RuntimePlatform.Equals("UWP"))
            {
                return true;
            }
            else
            {
                base.OnBackButtonPressed();
                return false;
            };
        }

        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(CustomPage), false, BindingMode.OneWay);
        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        public void ClearToolbarItems()
        {
            if (ToolbarItems.Count > 0)
                ToolbarItems.Clear();
        }

        public void SetToolbarItems()
        {
            
            // With no signed-in user, no items are cleared or added.
            if (DataService.Current.User == null)
            {
                return;
            }
            try
            {
             
                Device.BeginInvokeOnMainThread(() =>
                {
                // Existing items are cleared first, so repeated calls do not add a second logout
                // button.
                if (ToolbarItems.Count > 0)
                    ToolbarItems.Clear();
                var nombrepag = GetType().Name;
                // GetType() gives the runtime subclass, so this matches only a derived page named
                // MainView.
                if (GetType().Name.Equals("MainView"))
                {
                        var popOptions = new ToolbarItem
                        {
                            Text = AppResources.LogOut,
                        };

                        popOptions.IconImageSource = ImageSource.FromFile("ic_logout.png");
                        popOptions.Order = ToolbarItemOrder.Primary;
                        popOptions.Priority = 0;
                        popOptions.Clicked += Loguot_clicked;
                        ToolbarItems.Add(popOptions);  
                }
            });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Console.WriteLine("No se puede agregar el toolbar item :(");
                Console.WriteLine("Error: " + e.Message);
            }
        
        }

        private async void Loguot_clicked(object sender, EventArgs e)
        {
            var confirm = await Sollalin.Services.MessagesService.Current.ConfirmAsync(Sollalin.Resources.AppResources.ConfirmLogout,
                                                                                     Sollalin.Resources.AppResources.Exit,
                                                                                     Sollalin.Resources.AppResources.Ok,
                                                                                     Sollalin.Resources.AppResources.Cancel);
            // LogOut runs only on confirmation; cancelling leaves the session as it is.
            if (confirm)
            {
                App.Instance.LogOut();
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }
}
