/*
 * Supplies the SQLite file name that the database context joins to its data directory.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using PelneVan.Core;
using PelneVan.Core.Injectables;

namespace PelneVan.DB
{
    public abstract class BaseDBContext_SQLite<T> : DbContext
        where T : BaseDBContext_SQLite<T>, new()
    {
        #region property
        /// <summary>
        /// Static in a generic class, so each closed type T keeps its own value; it stays null
        /// until overridden or first configured.
        /// </summary>
        public static string DBDir;
        #endregion

        #region override dir
        public static void OverrideDBDir(string newDir)
        {
            // Setting is allowed while DBDir is null or to the same value; once a context has
            // configured itself with the default directory, overriding to another path throws.
            if (newDir != DBDir
                && DBDir != null
            )
            {
                throw new Exception("cannot overide Dir, DBDir != null");
            }

            DBDir = newDir;
        }
        #endregion

        #region override DbContext.OnConfiguring
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (DBDir == null)
            {
                DBDir = BaseConfigRepo.DATA_DIR;
            }

            if (!Directory.Exists(DBDir))
            {
                Directory.CreateDirectory(DBDir);
            }

            // The file name is resolved from the container on every configuration, giving for
            // example Data Source=<DBDir>/<name>.
            var connectionString = "Data Source=" + Path.Combine(DBDir, DI.Resolve<IGetSQLiteFileName>().Work());

            optionsBuilder.UseSqlite(connectionString);
        }
        #endregion

        #region Process
        public static void Process(Action<T> action)
        {
            if (action == null)
            {
                return;
            }

            using (var db = new T())
            {
                db.Database.EnsureCreated();
                action(db);
            }
        }

        public static RS Process<RS>(Func<T, RS> func)
        {
            // A null func yields default(RS), such as null for a reference type or 0 for int.
            var result = default(RS);

            if (func == null)
            {
                return result;
            }

            using (var db = new T())
            {
                db.Database.EnsureCreated();
                result = func(db);
            }

            return result;
        }
        #endregion

        public static void InitialDataBaseCheck()
        {
            using (var tempDB = new T())
            {
                try
                {
                    Console.WriteLine("Checking DB existence ...");
                    if (tempDB.Database.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>().Exists() == false)
                    {
                        Console.WriteLine("DB doesn't exist, Migrating...");
                        // Migrate on a missing database creates it and applies every migration.
                        tempDB.Database.Migrate();
                    }
                    else
                    {
                        var pendingMigrations = tempDB.Database.GetPendingMigrations().ToArray();

                        if (pendingMigrations.Length > 0)
                        {
                            Console.WriteLine("DB DOES exist, Migrating ... " + String.Join("; ", pendingMigrations));
                        }
                        else
                        {
                            Console.WriteLine("DB DOES exist");
                        }
                        tempDB.Database.Migrate();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console and not rethrown, so callers carry
                    // on as if the check had succeeded.
                    Console.WriteLine("fail InitialDataBaseCheck : " + ex);
                }
                Console.WriteLine("done InitialDataBaseCheck.");
            }
        }
    }
}
