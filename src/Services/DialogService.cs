/*
 * Static wrappers over Acr.UserDialogs that show and hide a loading indicator, with or without a
 * caption, so callers need not touch UserDialogs.Instance directly.
 */
using Acr.UserDialogs;
using Sollalin.Resources;

namespace Sollalin.Services
{
    public class DialogService
    {
        public static void ShowLoading()
        {
            UserDialogs.Instance.ShowLoading();
        }

        /// <summary>
        /// Same indicator, with the given text shown as its caption.
        /// </summary>
        public static void ShowLoading(string loadingMessage)
        {
            UserDialogs.Instance.ShowLoading(loadingMessage);
        }

        public static void HideLoading()
        {
            // Hides the indicator shown by either ShowLoading overload.
            UserDialogs.Instance.HideLoading();
        }

        public static void ShowError(string errorMessage)
        {

        }

        public static void ShowSuccess(string successMessage)
        {

        }

        public static void ShowSuccess(string successMessage, int timeOut)
        {

        }
    }
}
