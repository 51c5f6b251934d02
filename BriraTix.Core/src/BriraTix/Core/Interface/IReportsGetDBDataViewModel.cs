namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The report export view.
    /// </summary>
    public interface IReportsGetDBDataViewModel
    {
        void SetExporting();
    }
}
