using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The save-group popup of the manage dialog: the learners checked there are saved under the
/// typed name, then the manage dialog opens again.
/// </summary>
public class ManageSaveGroupViewModel : ObservableObject, IManageSaveGroupViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    private bool _isFocused;
    private string _msgs = "";
    private string _manageSaveGroupName = "";

    public ManageSaveGroupViewModel(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
    }

    public bool IsFocused
    {
        get => _isFocused;
        set { _isFocused = value; RaisePropertyChanged("IsFocused"); }
    }

    public string Msgs
    {
        get => _msgs;
        set { _msgs = value; RaisePropertyChanged("Msgs"); }
    }

    public string ManageSaveGroupName
    {
        get => _manageSaveGroupName;
        set { _manageSaveGroupName = value; Msgs = ""; RaisePropertyChanged("ManageSaveGroupName"); }
    }

    public string SaveGroupTitle => _msgFile.getMessage("SaveGroup");
    public string SaveText => _msgFile.getMessage("Save");
    public string CancelText => _msgFile.getMessage("Cancel");

    public ICommand CloseViewCommand => Resolve<IClosePopupViewsCommand>(_containerProvider);
    public ICommand ManageSaveGroupCommand => Resolve<IManageSaveGroupCommand>(_containerProvider);
}
