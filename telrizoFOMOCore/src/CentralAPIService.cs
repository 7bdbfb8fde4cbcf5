/*
 * Wraps calls to the central HTTP service for session credentials, login, profile completion and
 * email login or registration. Each method opens its own HttpClient and builds a URL from
 * ConfigRepo.CENTRAL_HTTP_ENDPOINT, a path and, for GETs, a query string. It deserializes the JSON
 * body only when the status is a success. Each method has its own failure value: false, an empty
 * string, a default result, a RequestFailed result, or nothing at all. CheckSessionCred and Login
 * block on .Result, while the other methods await.
 */
using Central_API.DTO;
using PelneVan.Core;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
namespace telrizo.FOMO.Core
{
    public class CentralAPIService
    {


        /// <summary>
        /// Hashes the UTF-8 bytes of input and writes each byte as two lowercase hex digits ("x2"),
        /// so byte 10 becomes "0a" and the result is always 32 characters.
        /// </summary>
        public static string MD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            System.Security.Cryptography.MD5CryptoServiceProvider md5provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bytes = md5provider.ComputeHash(new System.Text.UTF8Encoding().GetBytes(input));

            for (int i = 0; i < bytes.Length; i++)
            {
                hash.Append(bytes[i].ToString("x2"));
            }
            return hash.ToString();
        }

        /// <summary>
        /// returns false if session type of Credential ID does not exist in atabase
        /// </summary>
        /// <param name="credentialID"></param>
        /// <returns></returns>
        internal static bool CheckSessionCred(string credentialID)
        {
            using (HttpClient client = new HttpClient())
            {
                //api endpoint
                string apiEndpoint = "/users/check_session_cred";

                //param
                apiEndpoint += "?session_cred=" + credentialID;

                //exec
                var wrsp = client.GetAsync(ConfigRepo.CENTRAL_HTTP_ENDPOINT + apiEndpoint).Result;

                // The body is expected to be a bare JSON boolean; any non-success status falls
                // through to false.
                if (wrsp.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<bool>(wrsp.Content.ReadAsStringAsync().Result);
                }
            }
            return false;
        }

        /// <summary>
        /// returns the session credential of the stored user on this device, or an empty string if none
        /// </summary>
        /// <returns></returns>
        internal static async Task<string> GetSessionCred()
        {
            using (HttpClient client = new HttpClient())
            {
                //api endpoint
                string apiEndpoint = "/users/get_session_cred";

                //param
                apiEndpoint += "?user_id=" + LocalStorage.StoredUserID;
                // The device id comes from whatever IGetDeviceId implementation the DI container
                // resolves, and is paired with the stored user id so the server can find the
                // session for this device.
                apiEndpoint += "&device_id=" + DI.Resolve<IGetDeviceId>().Process();

                //exec
                var wrsp = await client.GetAsync(ConfigRepo.CENTRAL_HTTP_ENDPOINT + apiEndpoint);

                if (wrsp.IsSuccessStatusCode)
                {
                    // A JSON null body deserializes to null, so callers can get null as well as
                    // "".
                    return JsonConvert.DeserializeObject<String>(await wrsp.Content.ReadAsStringAsync());
                }
            }
            return "";
        }

        /// <summary>
        /// Overwrites Password on the caller's request object with its hash, so the object no
        /// longer holds the entered value after the call.
        /// </summary>
        public static UserAccessResultData Login(LoginRequestData req)
        {
            //hash pass before network-exposing
            req.Password = MD5Hash(req.Password);

            // A non-success status returns this default-constructed object, not a RequestFailed
            // result as login_or_register_with_email does.
            UserAccessResultData ret = new UserAccessResultData();

            using (HttpClient client = new HttpClient())
            {
                // ConfigRepo.UseMasterKey picks the endpoint, and the same hashed request body
                // goes to either one.
                string apiEndpoint = ConfigRepo.UseMasterKey ? "/users/login_master_key" : "/users/login";

                var wrsp = client.PostAsync(ConfigRepo.CENTRAL_HTTP_ENDPOINT + apiEndpoint, req.ToHttpStringContent()).Result;

                if (wrsp.IsSuccessStatusCode)
                {
                    ret = JsonConvert.DeserializeObject<UserAccessResultData>(wrsp.Content.ReadAsStringAsync().Result);
                }

            }
            return ret;
        }
        public static async Task CompleteUser(UserCompletionData data)
        {
            // Sends nothing unless at least one of Username or Email is non-empty.
            if (string.IsNullOrEmpty(data.Username) && string.IsNullOrEmpty(data.Email)) return;

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string apiEndpoint = "/users/complete";

                    // The response is not inspected, and exceptions go to CoreApp.doCatch without
                    // reaching the caller.
                    await client.PostAsync(ConfigRepo.CENTRAL_HTTP_ENDPOINT + apiEndpoint, data.ToHttpStringContent());
                }
            }
            catch (Exception ex) { CoreApp.doCatch(ex); }
        }


        public static async Task<UserAccessResultData> login_or_register_with_email(RegisterRequestData data)
        {
            // Starts as RequestFailed so that every failure path, including exceptions, returns
            // that value.
            UserAccessResultData ret = UserAccessResultData.New(LoginResult.RequestFailed);

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var wrsp = await client.PostAsync(ConfigRepo.CENTRAL_HTTP_ENDPOINT + "/users/login_or_register_with_email", data.ToHttpStringContent());

                    if (wrsp.IsSuccessStatusCode)
                    {
                        ret = JsonConvert.DeserializeObject<UserAccessResultData>(await wrsp.Content.ReadAsStringAsync());

                    }
                    else
                        ret = UserAccessResultData.New(LoginResult.RequestFailed);
                }
            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
                ret = UserAccessResultData.New(LoginResult.RequestFailed);

            }

            return ret;

        }
    }
}
