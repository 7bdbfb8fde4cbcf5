/*
 * Exposes two static string properties, each returning its own name.
 */
namespace telrizo.FOMO.Core
{
    public class error
    {
        public static string er001 { get { return "er001"; } }
        public static string er002 { get { return "er002"; } }
    }
}
