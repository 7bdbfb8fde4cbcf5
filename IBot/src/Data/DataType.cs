/*
 * Lists the data kinds: now, then the time-frame names used by Monitorable in the same order;
 * their text form is used as the time-frame key in report data.
 */
namespace IBot.Data
{
    public enum DataType
    {
        now, M5, M10, M15, M30, H1, H3, H6, H12, D1, D3, W1, W2, MN1
    }
}
