using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Sollalin.Interfaces
{
    /// <summary>
    /// The platform parameters that the sign-in needs to show its page.
    /// </summary>
    public interface IPlatformParam
    {
        IPlatformParameters GetPlatfParam();
    }
}
