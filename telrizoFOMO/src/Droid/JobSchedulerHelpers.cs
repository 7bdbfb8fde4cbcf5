/*
 * Extension that builds a JobInfo.Builder for job service T under the given id, by resolving T to
 * its Java class the same way JobHub.RegisterJob does inline.
 */
using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace telrizo.FOMO.Droid
{
    public static class JobSchedulerHelpers
    {
        public static JobInfo.Builder CreateJobBuilderUsingJobId<T>(this Context context, int jobId) where T: JobService
        {
            var javaType = Class.FromType(typeof(T));
            var componentName = new ComponentName(context, javaType);
            return new JobInfo.Builder(jobId, componentName);
        }
    }
}
