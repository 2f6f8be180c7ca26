/*
 * Returns an HttpClient from MyHttpClient.GetInstance that carries the given token as a Bearer
 * authorization header.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using LanraVia;

namespace ZensaLix.Cloud
{
    public class HttpClientWithToken
    {
    
        public static HttpClient GetWithToken(string token)
        {
            return MyHttpClient.GetInstance(new AuthenticationHeaderValue("Bearer", token));
        }
    }
}
