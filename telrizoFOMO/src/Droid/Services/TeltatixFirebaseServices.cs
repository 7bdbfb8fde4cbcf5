/*
 * Android services hook into Firebase Cloud Messaging. One re-registers the user with the central
 * API when the push token changes, and the other turns incoming messages into notifications or
 * backend refreshes. The message payload is copied into a dictionary, and its Title, Content and
 * DataContent entries choose the path: missing DataContent stops with a debug notice, the literal
 * "nodata" shows a plain local notification, and anything else is parsed as JSON FOMOPushData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Firebase.Iid;
using Firebase.Messaging;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.DTO;

namespace telrizo.FOMO.Droid.Services {
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class TeltatixFirebaseIIDService : FirebaseInstanceIdService {
        public TeltatixFirebaseIIDService() {
            try {
                GetString(Resource.String.default_notification_icon);
                GetString(Resource.String.default_notification_color);
                GetString(Resource.String.default_notification_channel_id);
            }
            catch (Exception ) {
            }
        }
        public override void OnTokenRefresh() {
            // refreshAsync is async void and is not awaited, so OnTokenRefresh returns at its
            // first await and cannot observe its exceptions.
            refreshAsync();
        }

        async void refreshAsync() {
            // Polls once a second with no timeout, so the registration below only runs after
            // DI.ActuallyStarted is true.
            while(!DI.ActuallyStarted)
                await Task.Delay(1000);

            CentralAPIService.CompleteUser(new Central_API.DTO.UserCompletionData(LocalStorage.StoredUsername , LocalStorage.StoredUsername , LocalStorage.CredentialID , new GetDeviceId().Process() , new GetPushNotificationID().Process() , ConfigRepo.ProductString , "Firebase.OnTokenRefresh"));
        }
    }


    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class TeltatixFirebaseMessagingService : FirebaseMessagingService {

        public override void OnMessageReceived(RemoteMessage message) {
            try {
                if(LocalStorage.Debug) {
                    CoreApp.DoVibrate();
                    CoreApp.DoToast("MsgReceived: " + message.MessageType);
                }

                var data = null as Dictionary<string , string>;
          
                try {
                    // A null message or null Data leaves data null; a conversion failure is
                    // reported as a local notification with the exception type name, and
                    // processing carries on.
                    data = message?.Data?.ToDictionary(p => p.Key, p => p.Value);
                }
                catch(Exception ex) {
                    LocalNotifying.Show(this, "fbmnoti", ex.GetType().Name);
                }

                string siK = string.Join("; ", data.Keys);
                string siV = string.Join("; ", data.Values);

                var s_title = null as string;
                var s_content = null as string;
                var s_datacontent = null as string;
                
                if(data != null) {
                    // Exact, case-sensitive key comparisons mean a key such as "title" is ignored.
                    foreach(var key in data.Keys) {
                        if(key == "Title")
                            s_title = data[key];
                        if(key == "Content")
                            s_content = data[key];
                        if(key == "DataContent")
                            s_datacontent = data[key];
                    }
                }

                if (string.IsNullOrEmpty(s_datacontent)) {
                    CoreApp.DebugNotify("fbmnoti" , $"no notifDataContent");
                    return;
                }

                if(s_datacontent == "nodata") {
                    var tem = new LocalNotifying();
                    tem.Show(s_title , s_content , purpose: LocalNotifyingPurpose.ForEvenInViewNoti);
                    return;
                }


                try {
                    // A payload that isn't valid FOMOPushData JSON is echoed in a debug
                    // notification rather than shown to the user.
                    var datacontent = Newtonsoft.Json.JsonConvert.DeserializeObject<FOMOPushData>(s_datacontent);

                    ShowNotification_CreateIntent(datacontent);
                }
                catch(Exception) {
                    CoreApp.DebugNotify("data:" , s_datacontent);
                }

                    
            }
            catch(Exception ex) {
                LocalNotifying.Show(this , "fbmnoti" , ex.GetType().Name);
            }
        }


        void ShowNotification_CreateIntent(FOMOPushData d) {

                // Only the Misc type fetches the newest report, passing false; every type is then
                // logged by the debug notice below.
                if(d.Type == FOMOPushTypes.Misc) {
                    BackEndServices.GetNewReportAndNotify(false);
                }

                CoreApp.DebugNotify("d.Type" , d?.Type.ToString());
        }
    }

}
