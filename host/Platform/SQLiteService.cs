using System;
using System.IO;
using Sollalin.Interfaces;
using SQLite;

namespace Sollalin.Host.Platform
{
    /// <summary>
    /// The app's database: sollalin.db3 in SOLLALIN_DATA_DIR, else in the user's local
    /// application-data folder under Sollalin.
    /// </summary>
    public class SQLiteService : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            var folder = Environment.GetEnvironmentVariable("SOLLALIN_DATA_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sollalin");
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, "sollalin.db3"));
        }
    }
}
