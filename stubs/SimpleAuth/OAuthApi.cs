// Plain stand-in for SimpleAuth's OAuthApi (sign-in library, not served by a registry). No
// sign-in service is reachable here: Authenticate always fails and no account is signed in.
using System;
using System.Threading.Tasks;

namespace SimpleAuth
{
    public class OAuthApi
    {
        public Task<OAuthAccount> Authenticate()
        {
            return Task.FromException<OAuthAccount>(new InvalidOperationException("Sign-in is not available."));
        }

        /// <summary>No account is ever signed in, so there is nothing to sign out.</summary>
        public void Logout()
        {
        }
    }
}
