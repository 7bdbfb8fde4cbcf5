using Android.App;
using Android.OS;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using UrlImageViewHelper;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Payment gate: wallet, amount and its QR image, the referral code field and the status check.
    /// </summary>
    [Activity(Label = "Payment", Theme = "@style/AppTheme.NoActionBar")]
    public class PaymentGateView : BaseView<PaymentGateVM>
    {
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.Page_PaymentGate);

            var qr = FindViewById<ImageView>(Resource.Id.img_qr);
            // An empty address clears the image.
            ViewModel.GotWallet = (url) => CoreApp.DoInUIThread(() =>
            {
                if (string.IsNullOrEmpty(url))
                    qr.SetImageDrawable(null);
                else
                    qr.SetUrlDrawable(url);
            });
            ViewModel.GotPromo = (code) => CoreApp.DoInUIThread(() => ViewModel.RefCode = code);
        }
    }
}
