namespace PelneVan.Core.Injectables
{
    /// <summary>
    /// Supplies the SQLite file name, combined with the data directory to build the connection
    /// string.
    /// </summary>
    public interface IGetSQLiteFileName : IInjectable
    {
        string Work();
    }
}
