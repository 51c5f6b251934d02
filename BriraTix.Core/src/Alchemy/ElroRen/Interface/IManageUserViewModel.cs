/*
 * Everything a group-management view binds to: read-only column and button captions, commands to
 * enroll, remove, copy, rename, save and close, the user and group collections, and the current
 * selections, several of which are settable. Filtering and refreshing take the group-tree
 * collection they work on as an argument. ResetSearchBox and ManageUserCleanup are parameterless
 * resets the implementer supplies.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BriraTix.Core.Interface {
    public interface IManageUserViewModel {
        global::Prism.Ioc.IContainerProvider ContainerProvider { get; }
        string CancelManageButton { get; }
        ICommand ManageRemoveEnrolledUserCommand { get; }
        ICommand CloseManageGroupCommand { get; }
        ICommand CopyGroupViewCommand { get; }

        IDbUser EnrolledUserSelected { get; set; }
        string FirstNameColumn { get; }
        string ManageGroupName { get; set; }
        ObservableCollection<IUserTreeItem> Groups { get; }
        string LastNameColumn { get; }
        ObservableCollection<IDbUser> ManageEnrolledUsers { get; }
        ICommand ManageEnrollUserCommand { get; }
        int ManageUserIndex { get; set; }
        IDbUser ManageUserSelected { get; set; }
        string RemoteColumn { get; }  
        ICommand RemoveGroupCommand { get; }
        ICommand RenameGroupViewCommand { get; }
        ICommand ManageSaveGroupViewCommand { get; }
        string SearchText2 { get; set; }
        ObservableCollection<IDbUser> SelectedItems { get; set; }
        string ShowAllUsers { get; set; }
        string ShowGroupCheckbox { get; set; }
        string UserIDColumn { get; }
        ObservableCollection<IDbUser> Users { get; }
        ICommand ViewControlPanelCommand { get; }

        /// <summary>
        /// The predicate is typed on object, so a filter that reads tree-item members has to cast
        /// inside it.
        /// </summary>
        void Filter_DoWork(ObservableCollection<IUserTreeItem> oC, System.Predicate<object> pred);
        void Refresh_DoWork(ObservableCollection<IUserTreeItem> oC);
        void ResetSearchBox();
        void ManageUserCleanup();
    }
}
