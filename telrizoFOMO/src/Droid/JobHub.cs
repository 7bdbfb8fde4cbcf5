/*
 * Schedules periodic background jobs. Each job is described by a JobStruct holding an id, a
 * JobService type and a start delay, stored in a public static field of JobHub. RegisterJobs finds
 * those fields by reflection. It then starts one delayed registration per field, and each
 * registration schedules its job with JobScheduler on a 16-minute period that persists across
 * reboots.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Android.Content;
using telrizo.FOMO.Core;

namespace telrizo.FOMO.Droid
{
    public struct JobStruct
    {
        public int Id { get; set; }
        public Type Type { get; set; }
        public int StartDelay { get; set; }
        public JobStruct(int id, Type type, int startDelay)
        {
            Id = id;
            Type = type;
            StartDelay = startDelay;
        }
    }

    public class JobHub
    {
        #region Jobs
        /// <summary>
        /// RegisterJobs casts every public field of JobHub to JobStruct, so any other public field
        /// type would throw InvalidCastException. Ids must be distinct, because JobScheduler
        /// replaces a job that has the same id.
        /// </summary>
        public static JobStruct CheckSessionCredJob = new JobStruct(7680, typeof(CheckSessionCredJob)
            , 5000); //Five second delay
        public static JobStruct SyncRefinersJob = new JobStruct(7679, typeof(SyncRefinersJob)
            , 8000);
        public static JobStruct SendPushIdJob = new JobStruct(7678, typeof(SendPushIdJob)
            , 5000);
        #endregion


        internal static void RegisterJobs(Context ctx)
        {
            foreach (var fld in typeof(JobHub).GetFields())
            {
                var job = (JobStruct)fld.GetValue(null);
                RegisterJob(ctx, job.Id, job.Type, job.StartDelay);
            }
        }

        /// <summary>
        /// Waits for the delay first. Example: SyncRefinersJob is scheduled 8000 ms after DroidApp
        /// is constructed, and the other two jobs after 5000 ms.
        /// </summary>
        static async void RegisterJob(Context ctx
            , int id, Type type, int delay)
        {
            await Task.Delay(delay);
            var javaType = Java.Lang.Class.FromType(type);
            ComponentName jobServiceName = new ComponentName(ctx, javaType);
            JobInfo.Builder builder = new JobInfo.Builder(id, jobServiceName);
            // 16 minutes is just above the 15-minute minimum period that JobScheduler allows.
            builder.SetPeriodic((long)TimeSpan.FromMinutes(16).TotalMilliseconds);
            // Persisting the job across reboots requires the RECEIVE_BOOT_COMPLETED permission.
            builder.SetPersisted(true);
            JobInfo jobInfo = builder.Build();

            int result = ((JobScheduler)ctx.GetSystemService(Context.JobSchedulerService)).Schedule(jobInfo);
            // A success is shown only through CoreApp.DebugToast, while a failure always shows a
            // toast.
            if (result == JobScheduler.ResultSuccess)
            {
                CoreApp.DebugToast("scheduled " + type.Name);
            }
            else
            {
                Toast.DoToast("job scheduled failure");
            }
        }
    }
}
