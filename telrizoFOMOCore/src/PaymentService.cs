/*
 * Queries the payment service for a user's payment status, the current promo, the user's own
 * referral code, and for applying a referral code to a payment. Each method sends a blocking GET
 * to ConfigRepo.PAYMENT_HTTP_ENDPOINT with query values from LocalStorage and
 * ConfigRepo.ProductString. On a success status it deserializes the JSON body. A non-success
 * status or an exception (reported through CoreApp.doCatch) gives null for status lookups and
 * "can't find code" for code lookups.
 */
using Central_API.DTO;
using telrizo.FOMO.Core.DTO;
using Newtonsoft.Json;
using System;
using System.Net.Http;
namespace telrizo.FOMO.Core
{
    public class PaymentService
    {
        /// <summary>
        /// Returns the status for the stored user and configured product, or null when the service
        /// cannot supply one.
        /// </summary>
        internal static CryptoPaymentStatusData current_status()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    //api endpoint
                    string apiEndpoint = "/payments/current_status";

                    //params
                    apiEndpoint += "?user_id=" + LocalStorage.StoredUserID;
                    // The product string scopes every request in this class except apply_ref_code,
                    // which identifies the payment by id instead.
                    apiEndpoint += "&product=" + ConfigRepo.ProductString;

                    //exec
                    var wrsp = client.GetAsync(ConfigRepo.PAYMENT_HTTP_ENDPOINT + apiEndpoint).Result;

                    if (wrsp.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<CryptoPaymentStatusData>(wrsp.Content.ReadAsStringAsync().Result);
                    }
                }
                // A non-success status gives null, the same as an exception, so callers cannot
                // tell the two apart.
                return null;
            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
                return null;
            }
        }

        /// <summary>
        /// Needs only the product and no user id, so the promo is the same for every user of a
        /// product.
        /// </summary>
        internal static string current_promo()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    //api endpoint
                    string apiEndpoint = "/payments/current_promo";

                    //params
                    apiEndpoint += "?product=" + ConfigRepo.ProductString;

                    //exec
                    var wrsp = client.GetAsync(ConfigRepo.PAYMENT_HTTP_ENDPOINT + apiEndpoint).Result;

                    if (wrsp.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<string>(wrsp.Content.ReadAsStringAsync().Result);
                    }
                }
                // This fallback text goes back as if it were a code, so callers see it instead of
                // an error.
                return "can't find code";
            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
                return "can't find code";
            }
        }

        /// <summary>
        /// Sends both the stored user id and the stored username with the product.
        /// </summary>
        internal static string get_self_ref_code()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    //api endpoint
                    string apiEndpoint = "/payments/get_self_ref_code";

                    //params
                    apiEndpoint += "?user_id=" + LocalStorage.StoredUserID;
                    apiEndpoint += "&user_name=" + LocalStorage.StoredUsername;
                    apiEndpoint += "&product=" + ConfigRepo.ProductString;

                    //exec
                    var wrsp = client.GetAsync(ConfigRepo.PAYMENT_HTTP_ENDPOINT + apiEndpoint).Result;

                    if (wrsp.IsSuccessStatusCode)
                    {
                        // A JSON null body deserializes to null rather than the fallback text.
                        return JsonConvert.DeserializeObject<string>(wrsp.Content.ReadAsStringAsync().Result);
                    }
                }
                return "can't find code";

            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
                return "can't find code";
            }
        }

        /// <summary>
        /// Returns the updated payment status after the code is applied, or null on failure.
        /// </summary>
        internal static CryptoPaymentStatusData apply_ref_code(long payment_id, string refCode)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    //api endpoint
                    string apiEndpoint = "/payments/apply_ref_code";

                    //params
                    apiEndpoint += "?payment_id=" + payment_id;
                    // refCode and payment_id go into the query string as given.
                    apiEndpoint += "&ref_code=" + refCode;

                    //exec
                    var wrsp = client.GetAsync(ConfigRepo.PAYMENT_HTTP_ENDPOINT + apiEndpoint).Result;

                    if (wrsp.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<CryptoPaymentStatusData>(wrsp.Content.ReadAsStringAsync().Result);
                    }
                }
                return null;
            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
                return null;
            }
        }
    }
}
