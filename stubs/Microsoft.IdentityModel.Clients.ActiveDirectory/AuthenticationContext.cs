// Stand-in for ADAL's AuthenticationContext: interactive and silent sign-in against an authority.
// Here no sign-in service is reached. AcquireTokenAsync asks for the account's e-mail with
// DisplayPromptAsync on the page the platform parameters carry (on the UI thread, answered later by
// the platform); an answer gives a new random access token for that e-mail, kept in TokenCache;
// cancel or an empty answer throws as a cancelled sign-in does. AcquireTokenSilentAsync returns the
// cached result, or throws when there is none.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class AuthenticationContext
    {
        public AuthenticationContext(string authority)
        {
            Authority = authority;
        }

        public string Authority { get; }

        // Shared by every context, as the host's cache handler clears it too.
        public TokenCache TokenCache { get; } = TokenCache.DefaultShared;

        public async Task<AuthenticationResult> AcquireTokenAsync(string resource, string clientId, Uri redirectUri, IPlatformParameters parameters)
        {
            var email = (await AskForEmail((parameters as PlatformParameters)?.Page))?.Trim();
            if (string.IsNullOrEmpty(email))
                throw new AdalException("authentication_canceled", "User canceled authentication");

            var result = new AuthenticationResult(Guid.NewGuid().ToString("N"), new UserInfo(email));
            TokenCache.Store(resource, clientId, result);
            return result;
        }

        public Task<AuthenticationResult> AcquireTokenSilentAsync(string resource, string clientId)
        {
            var result = TokenCache.Find(resource, clientId);
            if (result == null)
                throw new AdalSilentTokenAcquisitionException();
            return Task.FromResult(result);
        }

        // The prompt runs on the UI thread; its answer (null when cancelled) comes back when the
        // user gives it.
        static Task<string> AskForEmail(Page page)
        {
            var answer = new TaskCompletionSource<string>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var shown = page ?? Application.Current?.MainPage;
                    if (shown == null)
                        throw new AdalException("authentication_ui_failed", "No page to sign in on");
                    answer.TrySetResult(await shown.DisplayPromptAsync("Sign in", "Account e-mail", keyboard: Keyboard.Email));
                }
                catch (Exception ex)
                {
                    answer.TrySetException(ex);
                }
            });
            return answer.Task;
        }
    }
}
