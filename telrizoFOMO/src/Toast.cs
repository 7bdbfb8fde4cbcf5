/*
 * Shows a short toast for IToast by posting to the application's SynchronizationContext, so
 * callers on any thread can use it.
 */
using Android.App;
using Android.Widget;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class Toast : IToast, IInjectable
    {
        public Toast()
        {
        }

        public void Process(string msg)
        {
            DoToast(msg);
        }

        public static void DoToast(string msg)
        {
            // The message is captured, and the toast is created only when the posted callback
            // runs, not during the call.
            Application.SynchronizationContext.Post(_ => Android.Widget.Toast.MakeText(Application.Context, msg, ToastLength.Short).Show(), null);
        }
    }
}
