/*
 * Reports whether the device has a network by checking that the ConnectivityManager's active
 * network is connected.
 */
using Android.App;
using Android.Net;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class HasNetwork : IHasNetwork, IInjectable
    {
        public HasNetwork()
        {
        }

        public bool Process()
        {
            var network = ((ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService)).ActiveNetworkInfo;
            // When there is no active network, the null result gives false and nothing is thrown.
            return network?.IsConnected ?? false;
        }
    }
}
