// Stand-in for ADAL's AuthenticationResult and UserInfo: what a sign-in hands back.
// Here the access token is random and the user is the e-mail typed at the prompt.
namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class AuthenticationResult
    {
        public AuthenticationResult(string accessToken, UserInfo userInfo)
        {
            AccessToken = accessToken;
            UserInfo = userInfo;
        }

        public string AccessToken { get; }
        public UserInfo UserInfo { get; }
    }

    public class UserInfo
    {
        public UserInfo(string displayableId)
        {
            DisplayableId = displayableId;
        }

        public string DisplayableId { get; }
    }
}
