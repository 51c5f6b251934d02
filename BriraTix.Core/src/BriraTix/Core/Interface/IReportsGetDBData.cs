namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Reads the report rows for the chosen courses. Its only user, BriraTix.Reports' ReportsGetReportsViewModel,
    /// works with that module's own row and status types, so the members stay with the module.
    /// </summary>
    public interface IReportsGetDBData
    {
    }
}
