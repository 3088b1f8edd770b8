using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Sollalin.Interfaces;
using TextPlatform;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The sign-in asks on the page shown now, and forgets what it remembered on request, so the
    /// next sign-in asks again.
    /// </summary>
    public class SignInServices : IPlatformParam, ICacheHandler
    {
        public IPlatformParameters GetPlatfParam()
        {
            return new PlatformParameters(Terminal.Current.CurrentPage);
        }

        public void ClearCache()
        {
            TokenCache.DefaultShared.Clear();
        }
    }
}
