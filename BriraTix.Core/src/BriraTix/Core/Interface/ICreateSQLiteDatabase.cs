/*
 * Declares one parameterless operation that creates the SQLite database when it does not already
 * exist.
 */
namespace BriraTix.Core.Interface
{
    public interface ICreateSQLiteDatabase
    {
        void CreateDatabaseIfNotExist();
    }
}
