using SQLite;

namespace Sollalin.Interfaces
{
    /// <summary>
    /// The platform's SQLite database; CacheService keeps the connection it returns.
    /// </summary>
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
