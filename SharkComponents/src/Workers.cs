namespace Shark
{
    public static class Workers
    {
        /// <summary>
        /// Milliseconds a repeating worker sleeps between two runs of its task.
        /// </summary>
        public static int TaskSleepInterval { get; set; } = 1000;
    }
}
