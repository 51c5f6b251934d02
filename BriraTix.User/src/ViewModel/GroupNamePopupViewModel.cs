using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// What the group-name popups (save, save from the manage dialog, copy and rename) share: focus,
/// the message line, the button texts and closing.
/// </summary>
public abstract class GroupNamePopupViewModel : ObservableObject
{
    protected readonly IContainerProvider _containerProvider;
    protected readonly IMessages _msgFile;
    private bool _isFocused;
    private string _msgs = "";

    protected GroupNamePopupViewModel(IContainerProvider containerProvider)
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

    public string SaveText => _msgFile.getMessage("Save");
    public string CancelText => _msgFile.getMessage("Cancel");

    public ICommand CloseViewCommand => Resolve<IClosePopupViewsCommand>(_containerProvider);
}
