/*
 * Fetches the signed-in user's email address by sending the given token type and access token as
 * the Authorization header to the configured host.
 */
using telrizo.FOMO.Core.DTO;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.Services
{
    public class GoogleServices
    {
        public async Task<string> GetEmailAsync(string tokenType, string accessToken)
        {
            using var httpClient = new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue(tokenType, accessToken),
                },
            };

            // A non-success status makes GetStringAsync throw HttpRequestException, which is not
            // caught here.
            var response = await httpClient.GetStringAsync(ConfigRepo.HOST + "/userinfo/email?alt=json");
            return JsonConvert.DeserializeObject<GoogleEmail>(response).Data.Email;
        }
    }
}
