// Stand-in for ADAL's exceptions: a cancelled sign-in, and a silent sign-in with nothing cached.
using System;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class AdalException : Exception
    {
        public AdalException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class AdalSilentTokenAcquisitionException : AdalException
    {
        public AdalSilentTokenAcquisitionException()
            : base("failed_to_acquire_token_silently", "Failed to acquire token silently: no token in the cache")
        {
        }
    }
}
