/*
 * Singleton that gathers the app's user messages. Alert and confirm dialogs go through
 * Acr.UserDialogs, with titles and button labels taken from AppResources; one alert is shown
 * through a given Xamarin.Forms Page instead. Short and long toasts go to the platform IMessage
 * implementation, resolved when the instance is first created. The synchronous Show methods call
 * the non-awaited Alert, whereas the Async ones complete only when the dialog is closed.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Sollalin.CustomControls;
using Sollalin.General;
using Sollalin.Interfaces;
using Sollalin.Resources;
using Sollalin.Services;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class MessagesService : Singleton<MessagesService>
    {
        IMessage toastMessage;

        public MessagesService()
        {
            // Resolved once for the singleton; both toast methods use this instance.
            toastMessage = DependencyService.Get<IMessage>();
        }

        public void ShowInfo(string message)
        {
            UserDialogs.Instance.Alert(message, AppResources.Information, AppResources.Ok);
        }

        public async Task ShowInfoAsync(string message)
        {
            await UserDialogs.Instance.AlertAsync(message, AppResources.Information, AppResources.Ok);
        }

        public void ShowError(string message)
        {
            UserDialogs.Instance.Alert(message, AppResources.Error, AppResources.Ok);
        }

        public async Task ShowErrorAsync(string message, string okButton)
        {
            await UserDialogs.Instance.AlertAsync(message, AppResources.Error, okButton);
        }

        /// <summary>
        /// The title is always the localized Error text, not one chosen by the caller.
        /// </summary>
        public async Task<bool> ConfirmAsync(string message, string okButton, string cancelButton)
        {
            return await UserDialogs.Instance.ConfirmAsync(message, AppResources.Error, okButton, cancelButton);
        }

        public async Task<bool> ConfirmAsync(string message, string title, string okButton, string cancelButton)
        {
            return await UserDialogs.Instance.ConfirmAsync(message, title, okButton, cancelButton);
        }

        /// <summary>
        /// Binds to the two-string overload below, with the Error text as title and the argument as
        /// the message.
        /// </summary>
        public async Task<bool> ConfirmAsync(string message)
        {
            return await ConfirmAsync(AppResources.Error, message);
        }

        public async Task<bool> ConfirmAsync(string title, string message)
        {
            // A null message is shown as empty text, Ok is the confirm label, and null is passed
            // as the cancel text.
            return await UserDialogs.Instance.ConfirmAsync(message ?? string.Empty, title, AppResources.Ok, null);
        }

        public async Task ShowErrorAsync(string message)
        {
            await ShowErrorAsync(message, AppResources.Ok);
        }

        /// <summary>
        /// Uses the page's own DisplayAlert rather than UserDialogs; true means Accept was tapped.
        /// </summary>
        public async Task<bool> ShowErrorDialogAsync(string message, Page page)
        {
            return await page.DisplayAlert(AppResources.Error, message, AppResources.Accept, AppResources.Cancel);
        }

        public void ShowSuccess(string message)
        {
            UserDialogs.Instance.Alert(message, AppResources.Success, AppResources.Ok);
        }

        public async Task ShowSuccessAsync(string message)
        {
            await UserDialogs.Instance.AlertAsync(message, AppResources.Success, AppResources.Ok);
        }

        public void ShowShortToast(string message)
        {
            toastMessage.ShortAlert(message);
        }

        public void ShowLongToast(string message)
        {
            toastMessage.LongAlert(message);
        }
    }
}
