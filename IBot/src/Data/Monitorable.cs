/*
 * Lists the intervals from shortest to longest; Min, Max and the comparisons in report building
 * depend on this order.
 */
namespace IBot.Data
{
    public enum Monitorable
    {
        M5, M10, M15, M30, H1, H3, H6, H12, D1, D3, W1, W2, MN1
    }
}
