/*
 * Returns the current Firebase instance ID token as the push notification ID, through
 * IGetPushNotificationID.
 */
using Android.App;
using Firebase.Iid;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetPushNotificationID : IGetPushNotificationID, IInjectable
    {
        public string Process()
        {
            return FirebaseInstanceId.Instance.Token;
        }
    }
}
