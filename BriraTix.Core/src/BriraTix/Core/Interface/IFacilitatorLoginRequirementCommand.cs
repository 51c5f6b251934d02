using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Empty apart from ICommand, so holders get only Execute, CanExecute and CanExecuteChanged.
    /// </summary>
    public interface IFacilitatorLoginRequirementCommand : ICommand
    {
    }
}
