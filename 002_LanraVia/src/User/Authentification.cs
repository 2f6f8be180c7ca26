using System;
using System.Text;

namespace LanraVia.User
{
    /// <summary>
    /// A user's login. UserPassword64 is the form it is stored and sent in: "username:password"
    /// in UTF-8, base64 encoded, as for HTTP basic authentication.
    /// </summary>
    public class Authentification
    {
        public string Username { get; set; } = "";

        public string Password { get; set; } = "";

        /// <summary>
        /// Both parts are needed for a login.
        /// </summary>
        public bool IsOk => !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);

        /// <summary>
        /// Setting a value that is no base64 of a "username:password" pair leaves both empty.
        /// </summary>
        public string UserPassword64
        {
            get => Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
            set
            {
                Username = "";
                Password = "";
                if (string.IsNullOrEmpty(value))
                    return;
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(value));
                    var i = pair.IndexOf(':');
                    if (i < 0)
                        return;
                    Username = pair.Substring(0, i);
                    Password = pair.Substring(i + 1);
                }
                catch (FormatException)
                {
                }
            }
        }
    }
}
