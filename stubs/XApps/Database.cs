// A stand-in for the app maker's framework (XApp.Database), written from its callers in src/ZenbeFen:
// where the app keeps its database files, and deleting a list of rows through sqlite-net.
using System.Collections;
using SQLite;

namespace XApp.Database
{
    public interface IFolderBaseStorageConfiguration
    {
        string GetDatabasePath(string databaseFileName);
    }

    public static class SQLiteAsyncConnectionExtensions
    {
        /// <summary>Deletes each object by its primary key, all in one transaction; returns the number of rows deleted.</summary>
        public static async Task<int> DeleteAllAsync(this SQLiteAsyncConnection connection, IEnumerable objects)
        {
            var items = objects.Cast<object>().ToList();
            var deleted = 0;
            await connection.RunInTransactionAsync(c =>
            {
                foreach (var item in items) deleted += c.Delete(item);
            });
            return deleted;
        }
    }
}
