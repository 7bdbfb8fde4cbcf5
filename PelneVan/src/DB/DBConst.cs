/*
 * Gives SQL column type names short constants, so mappings can share one spelling of each type.
 */
namespace PelneVan.DB
{
    public static class DBConst
    {
        /// <summary>
        /// BIGINT holds a 64-bit integer, matching a C# long.
        /// </summary>
        public const string LONG = "BIGINT";
        public const string DTIM = "datetime2(7)";
        public const string VC10 = "nvarchar(10)";
        public const string VC1H = "nvarchar(100)";
        public const string VC5H = "nvarchar(500)";
        public const string VC4K = "nvarchar(4000)";
        public const string VCMX = "nvarchar(MAX)";
        public const string INTE = "int";
        public const string BOOL = "bit";
        public const string TEXT = "text";
        public const string NTXT = "ntext";
    }
}
