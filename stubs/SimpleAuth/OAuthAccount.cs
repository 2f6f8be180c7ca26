// Plain stand-in for SimpleAuth's OAuthAccount (sign-in library, not served by a registry): the
// tokens of an OAuth sign-in. The stand-in's sign-in never succeeds, so none is made.
namespace SimpleAuth
{
    public class OAuthAccount
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
    }
}
