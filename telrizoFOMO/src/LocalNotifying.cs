/*
 * Posts local notifications with a big-text style and, for some purposes, a tap action. The
 * instance Show picks the tap target from the purpose: HomeView for the processing indicator,
 * SplashActivity for alerts. It then calls the static Show, which builds the notification and
 * posts it. On Android O and later, each purpose gets its own notification channel, created on
 * first use and reused by its ID after that.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.Droid;
using telrizo.FOMO.Droid.Views;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class LocalNotifying : ILocalNotifying, IInjectable
    {
        public void Show(string title, string msg, int Id = -1, LocalNotifyingPurpose purpose = LocalNotifyingPurpose.None)
        {
            // Purposes other than the two below leave this null, so those notifications have no
            // tap action.
            PendingIntent resultPendingIntent = null;


            if (purpose == LocalNotifyingPurpose.ProcessingIndicator_Technical)
            {
                // The purpose is written to the static HomeVM.Purpose as shared state; nothing
                // about it is put on the intent itself.
                HomeVM.Purpose = purpose;
                var resultIntent = new Intent(Application.Context, typeof(HomeView));
                // OneShot means the pending intent can be sent only once.
                resultPendingIntent =
                    PendingIntent.GetActivity(Application.Context, 0, resultIntent, PendingIntentFlags.OneShot);
            }

            if (purpose == LocalNotifyingPurpose.Alert)
            {
                var resultIntent = new Intent(Application.Context, typeof(SplashActivity));
                resultPendingIntent =
                    PendingIntent.GetActivity(Application.Context, 0, resultIntent, PendingIntentFlags.OneShot);
            }

            // The instance path always uses the application context.
            Show(Android.App.Application.Context, title, msg, Id, resultPendingIntent, purpose);
        }

        //Not part of the main interface.
        public static void Show(Android.Content.Context ctx, string title, string msg, int Id = -1,
            PendingIntent pendingIntent = null, LocalNotifyingPurpose purpose = LocalNotifyingPurpose.None)
        {
            var manager = (NotificationManager)ctx.GetSystemService(Context.NotificationService);

            var bigtextStyle = new NotificationCompat.BigTextStyle();
            // The full message is used both as the expanded text and as the summary line.
            bigtextStyle.BigText(msg);
            bigtextStyle.SetSummaryText(msg);
            // SetAutoCancel makes a tap dismiss the notification.
            var builder = new NotificationCompat.Builder(ctx)
                .SetContentTitle(title)
                .SetContentText(msg)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.stat_notify_chat)
                .SetStyle(bigtextStyle);

            //Requires Android Version 'Oreo'
            if ((int)Android.OS.Build.VERSION.SdkInt >= (int) BuildVersionCodes.O)
            {
                // None is mapped to Default, so calls with no purpose share the Default channel.
                if (purpose == LocalNotifyingPurpose.None)
                    purpose = LocalNotifyingPurpose.Default;

                // The channel ID is built from the enum name; Alert, for example, gives
                // "elvino.FOMO.Alert".
                var purposeString = $"elvino.FOMO.{purpose}";

                var existing = manager.GetNotificationChannel(purposeString);

                // Channel settings are applied only when the channel is first created; an existing
                // channel is reused as it is.
                if (existing == null)
                {
                    switch (purpose)
                    {
                        case LocalNotifyingPurpose.Alert:
                            existing = new NotificationChannel(
                                purposeString, "System", NotificationImportance.Max);

                            existing.EnableLights(true);
                            existing.LightColor = (int)Color.White;
                            existing.EnableVibration(true);
                            existing.SetVibrationPattern(new long[] {22, 22});
                            existing.LockscreenVisibility = NotificationVisibility.Public;
                            break;
                        case LocalNotifyingPurpose.ProcessingIndicator_Technical:
                            existing = new NotificationChannel(
                                purposeString, "Indicators", NotificationImportance.Max);

                            existing.EnableLights(true);
                            existing.LightColor = (int)Color.White;
                            existing.EnableVibration(true);
                            existing.SetVibrationPattern(new long[] {22, 22});
                            existing.LockscreenVisibility = NotificationVisibility.Public;
                            break;
                        case LocalNotifyingPurpose.Default:
                            existing = new NotificationChannel(
                                purposeString, "Techical", NotificationImportance.Low);

                            existing.EnableLights(false);
                            existing.EnableVibration(false);
                            // Secret hides this channel's notifications on the lock screen; Low
                            // importance with lights and vibration off keeps them quiet.
                            existing.LockscreenVisibility = NotificationVisibility.Secret;
                            break;
                    }

                    manager.CreateNotificationChannel(existing);
                }

                // The channel ID is set only on O and later, matching the version check above.
                builder.SetChannelId(purposeString);
            }

            if (pendingIntent != null)
            {
                builder.SetContentIntent(pendingIntent);
            }
            // Negative IDs, the default -1 among them, become 0, so calls without an ID share one
            // slot and each posts over the last.
            if (Id < 0)
                Id = 0;

            manager.Notify(Id, builder.Build());
        }
    }
}
