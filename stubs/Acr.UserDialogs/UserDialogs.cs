// Stand-in for Acr.UserDialogs' UserDialogs.Instance.
// Alert/Confirm hand on to Page.DisplayAlert on the page currently shown (on the UI thread), so the
// platform answers them; ShowLoading/HideLoading and Toast print a line to Console.Out.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        const string DefaultOk = "OK";
        const string DefaultCancel = "Cancel";

        public void Alert(string message, string title = null, string okText = null)
        {
            _ = AlertAsync(message, title, okText);
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return OnUiThread(async page =>
            {
                await page.DisplayAlert(title, message, okText ?? DefaultOk);
                return true;
            });
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return OnUiThread(page => page.DisplayAlert(title, message, okText ?? DefaultOk, cancelText ?? DefaultCancel));
        }

        public void ShowLoading(string title = null)
        {
            Console.Out.WriteLine(string.IsNullOrEmpty(title) ? "loading" : "loading: " + title);
        }

        public void HideLoading()
        {
            Console.Out.WriteLine("loading done");
        }

        public void Toast(ToastConfig config)
        {
            Console.Out.WriteLine("toast: " + config?.Message);
        }

        // Runs the dialog on the UI thread against the shown page and hands back its answer;
        // with no page shown there is nobody to answer, so it ends as "cancel".
        static Task<bool> OnUiThread(Func<Page, Task<bool>> show)
        {
            var done = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var page = CurrentPage();
                    done.TrySetResult(page == null ? false : await show(page));
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            });
            return done.Task;
        }

        static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
                return null;
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
                page = modal;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }
    }
}
