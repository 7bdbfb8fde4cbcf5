/*
 * Event data giving the data type that was updated and the close time of the updated session; only
 * internal code can build it.
 */
using System;

namespace IBot.Data
{
    public class DataUpdatedEventArgs : EventArgs
    {
        public DataType DataType { get; private set; }
        public DateTime UpdatedSessionCloseTime { get; private set; }

        internal DataUpdatedEventArgs(DataType type, DateTime closeTime)
        {
            DataType = type;
            UpdatedSessionCloseTime = closeTime;
        }
    }
}
