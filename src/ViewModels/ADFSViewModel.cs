/*
 * Exposes an OAuth 2.0 authorization-code request URL as a bindable property that views can load.
 */
using Sollalin.Models;
using Xamarin.Forms;

namespace Sollalin.ViewModels
{
    public class ADFSViewModel : ViewModel
    {
        private string _urlAuth = "https://login.microsoftonline.com/YOUR_TENANT_ID/oauth2/v2.0/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=https://auth-callback.example/auth/azureADv1/callback&response_mode=query&scope=offline_access%20user.read%20mail.read";
        public string UrlAuth
        {
            get { return _urlAuth; }
            set
            {
                _urlAuth = value;
                // Notifying after the store lets any binding that rereads UrlAuth get the new
                // value.
                HandlePropertyChanged(nameof(UrlAuth));
            }
        }
    }
}
