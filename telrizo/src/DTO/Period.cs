/*
 * Selects the time unit that Candle's GetOpenTime and GetCloseTime use to size buckets.
 */
namespace telrizo.DTO
{
    public enum Period
    {
        M,
        H,
        D,
        W,
        MN,
        Y
    }
}
