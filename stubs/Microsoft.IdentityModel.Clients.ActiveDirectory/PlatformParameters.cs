// Stand-in for ADAL's IPlatformParameters / PlatformParameters: where an interactive sign-in shows.
// Here it carries the Xamarin.Forms page the e-mail prompt is shown on (the host makes it for the
// current page).
using Xamarin.Forms;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public interface IPlatformParameters
    {
    }

    public class PlatformParameters : IPlatformParameters
    {
        public PlatformParameters(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
    }
}
