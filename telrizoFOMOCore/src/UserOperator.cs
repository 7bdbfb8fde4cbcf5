/*
 * Logs out when the stored credential is empty or CentralAPIService rejects it. The check is
 * skipped while the login or payment screen is the current one.
 */
using PelneVan.Core;
using telrizo.FOMO.Core.ViewModels;

namespace telrizo.FOMO.Core
{
    public class UserOperator
    {
        public static void CheckSessionCred()
        {
            if (CoreApp.CurMainVM is LoginVM)
                return;
            if (CoreApp.CurMainVM is   PaymentGateVM)
                return;
            if (string.IsNullOrEmpty(LocalStorage.CredentialID))
            {
                CoreApp.SLogOut();
                return;
            }
            if (!CentralAPIService.CheckSessionCred(LocalStorage.CredentialID))
                CoreApp.SLogOut();
            
        }
    }
}
