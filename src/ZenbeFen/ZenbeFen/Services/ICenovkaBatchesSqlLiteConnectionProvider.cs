using SQLite;

namespace ZenbeFen.Services;

public interface ICenovkaBatchesSqlLiteConnectionProvider
{
    /// <summary>
    /// Opens a new connection to the batches database, creating the file if needed.
    /// </summary>
    SQLiteAsyncConnection GetSqlLiteConnectionToDb3();
}
