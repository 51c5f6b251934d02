namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Runs the database migrations the stored version has not had yet.
    /// </summary>
    public interface IUpdateSQLiteDatabase
    {
        void UpdateIfNeeded();
    }
}
