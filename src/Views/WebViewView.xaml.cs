/*
 * Builds a page whose whole content is a WebView made in code, which starts at a fixed portal
 * address. SetWebSource can point it elsewhere later, and its navigation events show and then hide
 * a loading indicator around each page load.
 */
using Acr.UserDialogs;
using Sollalin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebBrowserView : CustomPage
    {
        WebView browser;
        public WebBrowserView()
        {
			InitializeComponent();
            
            browser = new WebView();
            browser.Source = "https://pm.portal.example/pmuser";
            browser.HeightRequest = 1000;
            browser.WidthRequest = 1000;
            // Navigating shows the shared loading dialog and Navigated hides it.
            browser.Navigating += OnNavigating;
            browser.Navigated += OnNavigated;

            // Replaces whatever content InitializeComponent set with the browser.
            Content = browser;

        }

        public void SetWebSource(string url)
        {
            browser.Source = url;
            Content = browser;
        }
        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            UserDialogs.Instance.ShowLoading();
        }

        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            UserDialogs.Instance.HideLoading();
        }
    }
}
