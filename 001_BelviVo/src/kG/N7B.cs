/*
 * Builds the request description for fetching a member's package list, and parses the XML reply
 * into a FileList. zcR form-encodes two fixed entries plus the user's credentials as the POST
 * body. It attaches DeserialiseFileList, which the Server later calls with the response text.
 */
using static LanraVia.Packages.QvFiles;
using LanraVia.User;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace kG
{
    internal class N7B
    {
        public static Server zcR(Authentification auth)
        {
            NameValueCollection collection = new NameValueCollection();
            collection.Add(lyn.QeBC(125488), "easyROUTES");
            collection.Add(lyn.QeBC(125518), "v2.3");
            collection.Add("username", auth.Username);
            collection.Add("password", auth.Password);
            // Pairs keep the order in which they were added, so the two fixed entries come before
            // username and password.
            string content = BuildQueryString(collection);
            return new Server
            {
                Name = "MemberServer",
                Type = Server.Types.Started,
                Url = "https://server.example/easyRoutes/XServer/UserPackages.aspx",
                PostContent = content,
                DeserialiseFunc = DeserialiseFileList
            };
        }
        private static FileList DeserialiseFileList(string text, out Exception error)
        {
            try
            {
                // The pattern is non-greedy, so each "<Xs:...>" tag is removed on its own rather
                // than everything from the first such tag to the last '>'.
                text = Regex.Replace(text, "<Xs:.+?>", string.Empty); // Cleanup namespace tag
                FileList fileList = LanraVia.HelperX.DeserialiseXmlString<FileList>(text, out error);
                // Any exception raised during cleanup, deserialisation or this loop leads to a
                // null result, with the exception returned through error.
                foreach (File current in fileList.Files)
                {
                    if (current.Status == "Pending") current.Status = "New";
                    // Every file gets an expiry of 365, whatever the server sent.
                    current.Expires = 365;
                }
                return fileList;
            }
            catch (Exception ex)
            {
                error = ex;
                return null;
            }
        }
        private static string BuildQueryString(NameValueCollection collection)
        {
            // Each key produces one entry per value, so a key added twice gives two pairs. Keys
            // and values are percent-escaped, so "a b" becomes "a%20b". They are then formatted
            // with the lyn.QeBC pattern and joined with "&".
            string[] pairs = (from key in collection.AllKeys
                              from value in collection.GetValues(key)
                              select string.Format(CultureInfo.InvariantCulture, lyn.QeBC(175914), new object[]
                              {
                                  Uri.EscapeDataString(key),
                                  Uri.EscapeDataString((string)value)
                              })).ToArray<string>();
            return string.Join("&", pairs);
        }
    }
}
