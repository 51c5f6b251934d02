/*
 * Extends the base save-group view model with a settable group name.
 */
namespace BriraTix.Core.Interface
{
    public interface IManageSaveGroupViewModel : IBaseSaveGroupViewModel
    {
        string ManageSaveGroupName { get; set; }
    }
}
