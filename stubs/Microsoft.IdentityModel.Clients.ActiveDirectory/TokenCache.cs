// Stand-in for ADAL's TokenCache: the tokens a sign-in remembers.
// Here an in-memory map from (resource, client id) to the last result; Clear forgets them all.
using System.Collections.Generic;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public class TokenCache
    {
        public static TokenCache DefaultShared { get; } = new TokenCache();

        readonly Dictionary<string, AuthenticationResult> results = new Dictionary<string, AuthenticationResult>();

        public void Clear()
        {
            lock (results)
                results.Clear();
        }

        internal void Store(string resource, string clientId, AuthenticationResult result)
        {
            lock (results)
                results[Key(resource, clientId)] = result;
        }

        internal AuthenticationResult Find(string resource, string clientId)
        {
            lock (results)
                return results.TryGetValue(Key(resource, clientId), out var result) ? result : null;
        }

        static string Key(string resource, string clientId) => resource + "\n" + clientId;
    }
}
