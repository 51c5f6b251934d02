using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The save-group popup of the participant screen: the session's enrolled learners are saved
/// under the typed name.
/// </summary>
public class SaveGroupViewModel : GroupNamePopupViewModel, ISaveGroupViewModel
{
    private string _saveGroupName = "";

    public SaveGroupViewModel(IContainerProvider containerProvider) : base(containerProvider)
    {
    }

    public string SaveGroupName
    {
        get => _saveGroupName;
        set { _saveGroupName = value; Msgs = ""; RaisePropertyChanged("SaveGroupName"); }
    }

    public string SaveGroupTitle => _msgFile.getMessage("SaveGroup");

    public ICommand SaveGroupCommand => Resolve<ISaveGroupCommand>(_containerProvider);
}
