/*
 * Fetches the hint list from the signal service by posting the stored credential. It caches the
 * last list in LastGotHints, whose setter also rebuilds hintDic keyed by hint ID. Without network,
 * or when a request fails, GetHints returns the last cached list.
 */
using Central_API.DTO;
using PelneVan.Core;
using telrizo.FOMO.Core.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core
{
    public class SignalServices
    {
        private static int REFRESH_INTERVAL_SECONDS = 120;
        private static DateTime LastGetHintsTime = DateTime.MinValue;

        public static Dictionary<long, HintData> hintDic = new Dictionary<long, HintData>();

        private static HintData[] LastGotHints
        {
            get { return _lastGotHints; }
            set
            {
                _lastGotHints = value;

                try
                {
                    // Groups by ID and keeps the last item of each group, so IDs [5, 7, 5] map key
                    // 5 to the third item. If this throws, hintDic keeps its old content while
                    // _lastGotHints already holds the new array.
                    hintDic = _lastGotHints.GroupBy(p => p.ID).ToDictionary(g => g.Key, g => g.Last());
                }
                catch (Exception exc)
                {
                    CoreApp.doCatch(exc);
                }
            }
        }
        private static HintData[] _lastGotHints = new HintData[0];

        public static async Task<HintData[]> GetHints()
        {
            // Skips the request entirely and returns the cached array when CoreApp reports no
            // network.
            if (!CoreApp.HasNetwork()) return LastGotHints;

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string apiEndpoint = ConfigRepo.SIGNAL_HTTP_ENDPOINT;

                    apiEndpoint += "/hints/list";

                    var reqData = new RequestDataBlank(LocalStorage.CredentialID);

                    CoreApp.DebugNotify("http", apiEndpoint);

                    var wrsp = await client.PostAsync(apiEndpoint, reqData.ToHttpStringContent());

                    if (wrsp.IsSuccessStatusCode)
                    {
                        var wrspContent = await wrsp.Content.ReadAsStringAsync();

                        LastGetHintsTime = DateTime.Now;

                        // A null Data field replaces the cache with an empty array instead of
                        // keeping the previous hints.
                        LastGotHints = JsonConvert.DeserializeObject<APIResponseData<HintData[]>>(wrspContent).Data ?? new HintData[0];
                    }
                }
                catch (Exception exc)
                {
                    CoreApp.doCatch(exc);
                }
                // A non-success status or an exception leaves the cache unchanged, so the previous
                // hints are returned.
                return LastGotHints;
            }
        }
    }
}
