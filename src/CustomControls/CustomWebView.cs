/*
 * WebView subclass with no added behavior; only the type is distinct.
 */
using Xamarin.Forms;
using Sollalin.General;
using Sollalin.Resources;
using Sollalin.Services;
using Acr.UserDialogs;

namespace Sollalin.CustomControls
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {

        }
    }
}
