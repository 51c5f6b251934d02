namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The result of the worksite selection.
    /// </summary>
    public interface IWorksiteSelectionResultViewModel
    {
        void SetIsSuccess(bool success);
        void ExecuteAlchemyManagerSettingsViewCommand();
    }
}
