/*
 * Resolves the data directory through DI once, on first use, creating it when absent.
 */
using System.IO;

namespace PelneVan.Core;

public class BaseConfigRepo
{
    public static string DATA_DIR { get; private set; } = DI.Resolve<IGetDataDir>().Work();
    static BaseConfigRepo()
    {
        if (!Directory.Exists(DATA_DIR))
        {
            Directory.CreateDirectory(DATA_DIR);
        }
    }
}
