using Central_API.DTO;
using PelneVan.Core;

namespace telrizo.FOMO.Core
{
    /// <summary>
    /// Server addresses and the product this app is sold as. Every server is reached at
    /// http://localhost:&lt;LocalStorage.Port&gt;, read on each use so a port changed on the debug
    /// page applies at once.
    /// </summary>
    public class ConfigRepo : BaseConfigRepo
    {
        public static string HOST => "http://localhost:" + LocalStorage.Port;
        public static string BACKEND_HTTP_ENDPOINT => HOST;
        public static string CENTRAL_HTTP_ENDPOINT => HOST;
        public static string PAYMENT_HTTP_ENDPOINT => HOST;
        public static string SIGNAL_HTTP_ENDPOINT => HOST;

        public const bool UseMasterKey = false;

        public static ProductIDs Product = ProductIDs.Pinktrading;
        public static string ProductString => ProductsInfo.NameFromID(Product);
    }
}
