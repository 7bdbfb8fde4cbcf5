namespace Shark
{
    /// <summary>
    /// A unit of work run by Shark.Runtime with the state it was queued with.
    /// </summary>
    public delegate void Task(object state);
}
