namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The outcome of a report export. Its only user, BriraTix.Reports' ReportsGetReportsViewModel, works with
    /// that module's own row and status types, so the members stay with the module.
    /// </summary>
    public interface IResults
    {
    }
}
