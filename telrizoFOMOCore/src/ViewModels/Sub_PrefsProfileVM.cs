/*
 * Backs a profile and preferences screen with a mute toggle, the user's own referral code, a
 * logout command and a hidden code entry that opens a debug view. The initial mute state and the
 * logout label come from LocalStorage when the instance is created. Prepare starts LoadDatas.
 * LoadDatas shows a placeholder, fetches the code on a worker thread, and shows fallback text if
 * the call throws.
 */
using MvvmCross.Commands;
using telrizo.FOMO.Core.Services;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_PrefsProfileVM : _BaseSubViewVM
    {
        string _refCode;
        string _debugCode;
        bool _mute = LocalStorage.Mute;
        /// <summary>
        /// Field initializers run at construction, so the label uses the username stored at that
        /// moment. Nothing here refreshes it later.
        /// </summary>
        string _logoutTxt = "Logout " + LocalStorage.StoredUsername;

        public Sub_PrefsProfileVM()
        { }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                RaisePropertyChanged(() => Mute);
            }
        }
        public string SelfRefCode { get => _refCode; set => SetProperty(ref _refCode, value); }
        public string LogoutTxt { get => _logoutTxt; set => SetProperty(ref _logoutTxt, value); }

        public override void Prepare()
        {
            base.Prepare();
            LoadDatas();
        }

        public async void LoadDatas()
        {
            SelfRefCode = "loading...";
            try
            {
                var code = await Task.Run(() =>
                {
                    return PaymentService.get_self_ref_code();
                });
                SelfRefCode = code;
            }
            catch (Exception ex)
            {
                CoreApp.doCatch(ex);
                SelfRefCode = "can't find code";
            }
        }

        public string DebugCode
        {
            get { return _debugCode; }
            set
            {
                _debugCode = value;
                RaisePropertyChanged(() => DebugCode);
                // The check runs on every assignment. Entering the exact code navigates at once,
                // and assigning it again navigates again.
                if (_debugCode == "566")
                    EnterDebug();
            }
        }

        private void EnterDebug()
        {
            ParentVM.NavTo<DebugVM>();
        }
        public void ToggleMute(bool isChecked)
        {
            // Mute is the inverse of isChecked, so a checked control means Mute is false. The
            // result is also written to LocalStorage.
            Mute = !isChecked;
            LocalStorage.Mute = Mute;
        }
        private void LogOut()
        {
            CoreApp.SLogOut();
        }
        public IMvxCommand LogoutCommand
        {
            get
            {
                // A new command object is created each time the property is read.
                return new MvxCommand(() =>
                {
                    LogOut();
                });
            }
        }
    }
}
