using Android.App;
using Android.App.Job;
using telrizo.FOMO.Core;

namespace telrizo.FOMO.Droid
{
    /// <summary>
    /// Scheduled by JobHub: checks the stored session credential with the server.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class CheckSessionCredJob : JobService
    {
        public override bool OnStartJob(JobParameters @params)
        {
            // The work is done here, so false tells the scheduler nothing is still running.
            try { UserOperator.CheckSessionCred(); }
            catch (System.Exception ex) { CoreApp.doCatch(ex); }
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            return false;
        }
    }

    /// <summary>
    /// Scheduled by JobHub: merges the filter presets with the server's.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class SyncRefinersJob : JobService
    {
        public override bool OnStartJob(JobParameters @params)
        {
            RefinerOperators.Sync();
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            return false;
        }
    }

    /// <summary>
    /// Scheduled by JobHub: reports the device and push ids of the stored user.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class SendPushIdJob : JobService
    {
        public override bool OnStartJob(JobParameters @params)
        {
            CentralAPIService.CompleteUser(new Central_API.DTO.UserCompletionData(LocalStorage.StoredUsername, LocalStorage.StoredUsername, LocalStorage.CredentialID, DI.Resolve<IGetDeviceId>().Process(), DI.Resolve<IGetPushNotificationID>().Process(), ConfigRepo.ProductString, "Job.SendPushId"));
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            return false;
        }
    }
}
