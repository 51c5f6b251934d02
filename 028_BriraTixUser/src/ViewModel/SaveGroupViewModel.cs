using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The save-group popup of the participant screen: the session's enrolled learners are saved
/// under the typed name.
/// </summary>
public class SaveGroupViewModel : ObservableObject, ISaveGroupViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    private bool _isFocused;
    private string _msgs = "";
    private string _saveGroupName = "";

    public SaveGroupViewModel(IContainerProvider containerProvider)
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

    public string SaveGroupName
    {
        get => _saveGroupName;
        set { _saveGroupName = value; Msgs = ""; RaisePropertyChanged("SaveGroupName"); }
    }

    public string SaveGroupTitle => _msgFile.getMessage("SaveGroup");
    public string SaveText => _msgFile.getMessage("Save");
    public string CancelText => _msgFile.getMessage("Cancel");

    public ICommand CloseViewCommand => Resolve<IClosePopupViewsCommand>(_containerProvider);
    public ICommand SaveGroupCommand => Resolve<ISaveGroupCommand>(_containerProvider);
}
