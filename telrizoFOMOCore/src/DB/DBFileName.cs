using PelneVan.Core;
using PelneVan.Core.Injectables;

namespace telrizo.FOMO.Core.DB
{
    /// <summary>
    /// The app's SQLite file for DBCtx, placed in the data folder the platform gives.
    /// </summary>
    public class DBFileName : IGetSQLiteFileName, IInjectable
    {
        public string Work() => "telrizoFOMO.db";
    }
}
