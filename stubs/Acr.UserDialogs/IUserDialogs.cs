// Stand-in for Acr.UserDialogs' IUserDialogs: only the dialog calls the app makes.
// Here alerts and confirms are Xamarin.Forms DisplayAlert on the shown page; loading and toasts print a line.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        void ShowLoading(string title = null);
        void HideLoading();
        void Toast(ToastConfig config);
    }
}
