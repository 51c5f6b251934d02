using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The copy and rename group popups: SelectedGroupTree is the group acted on, NewGroupName the
/// name typed for the copy or the new name.
/// </summary>
public class EditGroupViewModel : GroupNamePopupViewModel, IEditGroupViewModel
{
    private string _newGroupName = "";
    private string _selectedGroupName = "";
    private IUserTreeItem _selectedGroupTree;

    public EditGroupViewModel(IContainerProvider containerProvider) : base(containerProvider)
    {
    }

    public string NewGroupName
    {
        get => _newGroupName;
        set { _newGroupName = value; RaisePropertyChanged("NewGroupName"); }
    }

    /// <summary>
    /// Choosing a group also puts its name in the edit box.
    /// </summary>
    public string SelectedGroupName
    {
        get => _selectedGroupName;
        set
        {
            NewGroupName = value;
            _selectedGroupName = value;
            RaisePropertyChanged("SelectedGroupName");
        }
    }

    public IUserTreeItem SelectedGroupTree
    {
        get => _selectedGroupTree;
        set { _selectedGroupTree = value; RaisePropertyChanged("SelectedGroupTree"); }
    }

    public string CopyGroupTitle => _msgFile.getMessage("CopyGroup");
    public string RenameGroupTitle => _msgFile.getMessage("RenameGroup");

    public ICommand CopyGroupCommand => Resolve<ICopyGroupCommand>(_containerProvider);
    public ICommand RenameGroupCommand => Resolve<IRenameGroupCommand>(_containerProvider);
}
