/*
 * Hands out async SQLite connections to a fixed database file whose folder comes from the storage
 * configuration. Each call builds a new connection object instead of reusing one.
 */
using mikonboard.shared.xapps;
using SQLite;

namespace ZenbeFen.Services
{
    public class CenovkaBatchesSqlLiteConnectionProvider : ICenovkaBatchesSqlLiteConnectionProvider
    {
        IFolderBaseStorageConfiguration _folderBaseStorageConfiguration;

        private const string DatabaseFileName = "cenovkaBatches.db3";

        public CenovkaBatchesSqlLiteConnectionProvider(IFolderBaseStorageConfiguration folderBaseStorageConfiguration)
        {
            this._folderBaseStorageConfiguration = folderBaseStorageConfiguration;
        }

        public SQLiteAsyncConnection GetSqlLiteConnectionToDb3()
        {
            try
            {
                var dbPath = _folderBaseStorageConfiguration.GetDatabasePath(DatabaseFileName);
                // Create makes the file on first use. FullMutex serializes use of a connection
                // across threads, SharedCache lets connections in this process share one cache,
                // and the final true stores DateTime values as ticks.
                var conn = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create
                    | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.SharedCache, true);
                return conn;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
