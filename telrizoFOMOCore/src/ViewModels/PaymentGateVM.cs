/*
 * Runs the payment gate, reached from the login screen on AddSubscription_Fail. LoadDatas fetches
 * any promo code and the current payment status on the thread pool. A confirmed or paid status
 * fetches a session credential and moves on to HomeVM; otherwise the wallet address, a QR URL for
 * it and the amount are pushed to the view. DoApplyCode submits RefCode against the cached status
 * ID and handles the returned status the same way, and failures in either method clear the wallet
 * display and go to CoreApp.doCatch.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using System;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.Services;
using Central_API.DTO;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
    public class PaymentGateVM : _BaseViewVM
    {
        /// <summary>
        /// Status from the last successful fetch; DoApplyCode reuses its ID instead of fetching
        /// again.
        /// </summary>
        CryptoPaymentStatusData last_status;

        public PaymentGateVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;
        }

        public override void Prepare()
        {
            base.Prepare();

            this.Version = Xamarin.Essentials.VersionTracking.CurrentVersion;

            LoadDatas();
        }

        public async void LoadDatas()
        {
            this.IsLoading = true;
            try 
            {
                var pc = await Task.Run(() => PaymentService.current_promo());
                // GotPromo fires only for a non-empty code.
                if (!string.IsNullOrEmpty(pc)) this.GotPromo?.Invoke(pc);
                var s = await Task.Run(() => PaymentService.current_status());
                this.last_status = s;
                // Any one of three checks counts as paid: the IsConfirmed flag, or a payment state
                // of Confirmed or Paid.
                if (s.IsConfirmed || s.GetPaymentStates() == ProductPaymentStates.Confirmed || s.GetPaymentStates() == ProductPaymentStates.Paid)
                {
                    LocalStorage.CredentialID = await CentralAPIService.GetSessionCred();
                    this.NavTo<HomeVM>();
                }
                else
                {
                    this.CurWallet = s?.Wallet??"";
                    // The QR URL is the payment endpoint followed by "/qr/" and the wallet; with
                    // no wallet it simply ends in "/qr/".
                    this.GotWallet?.Invoke(ConfigRepo.PAYMENT_HTTP_ENDPOINT + "/qr/" + CurWallet);
                    // No separator sits between number and currency, so an amount of 0.5 with
                    // currency "BTC" shows as "Amount: 0.5BTC".
                    this.AmountStr = $"Amount: {s?.Amount}{s?.Currency}";
                }
            }
            catch(Exception fz) 
            {
                // Clears both fields and calls GotWallet with an empty string so the view also
                // drops its QR target.
                this.CurWallet = this.AmountStr = "";
                this.GotWallet?.Invoke("");
                CoreApp.doCatch(fz);
            }

            // Reached after both success and failure, since the catch does not return.
            this.IsLoading = false;
        }
        public System.Action<string> GotWallet;
        public System.Action<string> GotPromo;

        string _1 = null;
        public string RefCode
        {
            get { return _1; }
            set { SetProperty(ref _1, value); }
        }
        string _2 = null;
        public string CurWallet
        {
            get { return _2; }
            set { SetProperty(ref _2, value); }
        }
        string _3 = null;
        public string AmountStr
        {
            get { return _3; }
            set { SetProperty(ref _3, value); }
        }

        string _v = null;
        public string Version
        {
            get { return _v; }
            set { SetProperty(ref _v, value); }
        }

        public virtual IMvxCommand ApplyCodeCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        DoApplyCode();
                    }
                );
            }
        }
        private async void DoApplyCode()
        {
            this.IsLoading = true;
            try
            {
                if(this.last_status == null)
                {
                    var s = await Task.Run(() => PaymentService.current_status());
                    this.last_status = s;
                }
                if (this.last_status != null)
                {
                    // The returned status is shown but not stored in last_status, and a null
                    // result leaves the current display unchanged.
                    var s = await Task.Run(() => PaymentService.apply_ref_code(this.last_status.ID, this.RefCode));
                    if (s != null)
                    {
                        if (s.IsConfirmed || s.GetPaymentStates() == ProductPaymentStates.Confirmed || s.GetPaymentStates() == ProductPaymentStates.Paid)
                        {
                            LocalStorage.CredentialID = await CentralAPIService.GetSessionCred();
                            this.NavTo<HomeVM>();
                        }
                        else
                        {
                            this.CurWallet = s?.Wallet ?? "";
                            this.GotWallet?.Invoke(ConfigRepo.PAYMENT_HTTP_ENDPOINT + "/qr/" + CurWallet);
                            this.AmountStr = $"Amount: {s?.Amount}{s?.Currency}";
                        }
                    }
                }
            }
            catch (Exception fz)
            {
                this.CurWallet = this.AmountStr = "";
                this.GotWallet?.Invoke("");
                CoreApp.doCatch(fz);
            }

            this.IsLoading = false;
        }
        public virtual IMvxCommand CheckStatusCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        // Checking the status repeats the whole load, including the promo lookup.
                        LoadDatas();
                    }
                );
            }
        }
    }
}
