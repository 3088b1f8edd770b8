/*
 * Signs the user in with an ADAL AuthenticationContext and keeps the result in static properties
 * shared by the whole app. GetAuthentication builds the context on first use and prompts
 * interactively only while no result is held, and RefreshToken replaces the result silently from
 * the token cache. RemoveAllCache, which Logout also runs, wipes the token cache, the platform
 * cache handler's data, the result and the user, so the next GetAuthentication prompts again.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Sollalin.Interfaces;
using Sollalin.Models;
using Sollalin.Resources;
using Microsoft.AppCenter.Crashes;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class ActiveDirectoryService : Singleton<ActiveDirectoryService> 
    {
        /// <summary>
        /// Null until a sign-in succeeds and reset by RemoveAllCache; GetAuthentication treats null
        /// as the cue to prompt.
        /// </summary>
        public static AuthenticationResult AuthResult { get; private set; } = null;
        public static RequestClient User { get; private set; } = null;


        //Valores definidos pelo cliente
        private static string clientId = "YOUR_CLIENT_ID";
        private static string tenant = "YOUR_TENANT_ID";
        private static string redirect_uri = "sollalin://home/";
        private const string authEndpoint = "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize";

        /// <summary>
        /// Built once by CreateAuthContext and never replaced; RemoveAllCache clears its token
        /// cache but keeps the object.
        /// </summary>
        private static AuthenticationContext authContext = null;

        private const string resourceId = "https://graph.microsoft.com";

        /// <summary>
        /// Retorno da autenticacao do AD
        /// </summary>
        /// <returns></returns>
        public async Task<AuthenticationResult> GetAuthentication()
        {
            try
            {
                // A result that is already held is returned as is, without any check of its
                // expiry.
                if (AuthResult == null)
                {
                    CreateAuthContext();

                    AuthResult = await authContext.AcquireTokenAsync(
                    resourceId,
                    clientId,
                    new System.Uri(redirect_uri),
                    DependencyService.Get<IPlatformParam>().GetPlatfParam());
                }
            }
            catch (System.Exception e)
            {
                Crashes.TrackError(e);
                // Any failure wipes all cached state, which sets AuthResult to null, so the caller
                // gets null back.
                RemoveAllCache();
            }
            return AuthResult;
        }

        //evento que cria a autenticacao do AD
        private static void CreateAuthContext()
        {
            if (authContext != null) return;
            authContext = new AuthenticationContext(string.Format(authEndpoint, tenant));
        }

        /// <summary>
        /// Funcao que faz refresh do token
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RefreshToken()
        {
            try
            {
                AuthResult = await authContext.AcquireTokenSilentAsync(resourceId, clientId);
                return AuthResult != null;
            }
            catch (System.Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        //evento que faz o logout e retorna para a pagina principal
        public void Logout()
        {
            RemoveAllCache();
            App.Instance.GoToMainView();
        }

        public void RemoveAllCache()
        {
            // Creates the context if needed so that its token cache can be cleared even before any
            // sign-in.
            CreateAuthContext();
            authContext.TokenCache.Clear();
            DependencyService.Get<ICacheHandler>().ClearCache();
            AuthResult = null;
            User = null;
        }

        //captura quando o AD nao consegue fazer a autenticacao
        private async Task SSO_Error(string error)
        {
            await UserDialogs.Instance.AlertAsync(error, AppResources.Error, AppResources.Ok);
        }

    }
}
