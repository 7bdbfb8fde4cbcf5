/*
 * Gives the hardware serial from Android.OS.Build.Serial as the device id for IGetDeviceId.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetDeviceId : IGetDeviceId, IInjectable
    {
        public string Process()
        {
            return Android.OS.Build.Serial;
        }
    }
}
