using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The save-group popup of the manage dialog: the learners checked there are saved under the
/// typed name, then the manage dialog opens again.
/// </summary>
public class ManageSaveGroupViewModel : GroupNamePopupViewModel, IManageSaveGroupViewModel
{
    private string _manageSaveGroupName = "";

    public ManageSaveGroupViewModel(IContainerProvider containerProvider) : base(containerProvider)
    {
    }

    public string ManageSaveGroupName
    {
        get => _manageSaveGroupName;
        set { _manageSaveGroupName = value; Msgs = ""; RaisePropertyChanged("ManageSaveGroupName"); }
    }

    public string SaveGroupTitle => _msgFile.getMessage("SaveGroup");

    public ICommand ManageSaveGroupCommand => Resolve<IManageSaveGroupCommand>(_containerProvider);
}
