/*
 * Queues an action to run through Application.SynchronizationContext; a null action is skipped.
 */
using Android.App;
using Android.OS;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class UIThread : IUIThread, IInjectable
    {
        public UIThread()
        {
        }

        public void Process(System.Action action)
        {
            Application.SynchronizationContext.Post(_ => action?.Invoke(), null);
        }
    }
}
