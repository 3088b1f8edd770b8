/*
 * Shows the Azure AD sign-in page in a web view and checks each navigation for an authorization
 * code in the URL. The constructor loads the authorize address and subscribes the handler, which
 * passes every URL to a helper that pulls out one query value.
 */
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sollalin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginAzureAD : ContentPage
    {
        public LoginAzureAD()
        {
            InitializeComponent();

            WebViewAD.Source = "https://login.microsoftonline.com/YOUR_TENANT_ID/oauth2/v2.0/authorize?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=https://auth-callback.example/auth/azureADv1/callback&response_mode=query&scope=offline_access%20user.read%20mail.read";
            // Navigating fires before each page load, including the redirect to the callback
            // address that carries the code in its query.
            WebViewAD.Navigating += WebViewAD_Navigating;
        }
    
        private void WebViewAD_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;

            if(!string.IsNullOrEmpty(GetValue(url, "code=")))
            { }
                
        }

        //Função que retorna o valor de um campo do Webview
        private string GetValue(string str, string nameField)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(nameField))
            {
                return null;
            }

            if (!str.Contains(nameField))
            {
                return null;
            }

            // Splitting on the field name puts the text after its first occurrence at index 1, so
            // "cb?code=abc&state=1" gives "abc&state=1".
            string[] strSplit = str.Split(new string[] { nameField }, System.StringSplitOptions.RemoveEmptyEntries);

            if (strSplit == null || strSplit.Length < 2)
            {
                return null;
            }

            // Cutting at '&' keeps only this field's value, so the example yields "abc".
            strSplit = strSplit[1].Split('&');

            if (strSplit == null || strSplit.Length < 1)
            {
                return null;
            }

            return strSplit[0];
        }
    }
}
