/*
 * Shows alert dialogs for the core code through IPopupDialog. Process posts its work to the main
 * thread's SynchronizationContext, so it can be called from any thread and returns before the
 * dialog appears. The dialog is built on DroidApp.CurActi. Up to three caption/action pairs become
 * the positive, negative and neutral buttons. If showing the dialog fails, the error is reported
 * through CoreApp.doCatch.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelneVan.Core;
using telrizo.FOMO.Core;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using XE = Xamarin.Essentials;

namespace telrizo.FOMO
{
    public class PopupDialog : IPopupDialog, IInjectable
    {
        public PopupDialog()
        {
        }

        /// <summary>
        /// buttons null gives a single OK button. An empty list gives a dialog with no buttons.
        /// Entries after the third are ignored. Example: two entries become positive and negative,
        /// with no neutral button.
        /// </summary>
        public void Process
            (
            string title
            , string message
            , List<(string, Action)> buttons = null
            , Action cancel = null
            )
        {

            Application.SynchronizationContext.Post(_ =>
            {

                var dialog = new AlertDialog.Builder
                    (
                        Droid.DroidApp.CurActi
                        , Droid.Resource.Style.MaterialAlertDialogStyle
                    );

                dialog.SetTitle(title);
                dialog.SetMessage(message);
                if (buttons == null)
                {
                    // The OK handler is empty, so the click only dismisses the dialog.
                    dialog.SetPositiveButton("OK", (s, p) => { });
                }
                else
                {
                    if (buttons.Count > 0)
                    {
                        // A null action is skipped by ?.Invoke, and the dialog still dismisses on
                        // click.
                        dialog.SetPositiveButton(buttons[0].Item1, (senderAlert, args) => { buttons[0].Item2?.Invoke(); });
                    }
                    if (buttons.Count > 1)
                    {

                        dialog.SetNegativeButton(buttons[1].Item1, (senderAlert, args) => { buttons[1].Item2?.Invoke(); });
                    }
                    if (buttons.Count > 2)
                    {

                        dialog.SetNeutralButton(buttons[2].Item1, (senderAlert, args) => { buttons[2].Item2?.Invoke(); });
                    }
                }
                Dialog vi = dialog.Create();

                // Android raises Cancel on Back or on a touch outside the dialog, not on button
                // clicks, so cancel runs only in those cases.
                vi.CancelEvent += (s, bd) => cancel?.Invoke();
                try
                {
                    // If Show throws, the exception does not escape the posted callback. It is
                    // rewrapped with the activity's type name and the message only, then passed to
                    // CoreApp.doCatch.
                    vi.Show();
                }
                catch (System.Exception ex)
                {
                    CoreApp.doCatch(new Exception(Droid.DroidApp.CurActi.GetType().Name + "\n\n" + ex.Message));
                }
            }
            , null);

        }
    }
}
