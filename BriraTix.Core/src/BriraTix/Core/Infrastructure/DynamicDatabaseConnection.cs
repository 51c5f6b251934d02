using System.IO;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// The connection string of the player's SQLite database, quatetro.dbf in the data folder the
    /// registry names; it is built anew for each instance.
    /// </summary>
    public class DynamicDatabaseConnection
    {
        public const string DatabaseFileName = "quatetro.dbf";

        public DynamicDatabaseConnection()
        {
            ConnectionString = "Data Source=" + Path.Combine(new GetRegistry(null).DataLocation, DatabaseFileName);
        }

        public string ConnectionString { get; }
    }
}
