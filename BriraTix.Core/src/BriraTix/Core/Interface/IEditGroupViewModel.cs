/*
 * View model contract for copying or renaming a group. It holds the selected group name and tree
 * item, the new name, a command and title for each action, a close command, a focus flag and a
 * message string.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IEditGroupViewModel
    {
        public ICommand CloseViewCommand { get; }
        public ICommand CopyGroupCommand { get; }
        public string CopyGroupTitle { get; }
        bool IsFocused { get; set; }
        string Msgs { get; set; }
        string NewGroupName { get; set; }
        public ICommand RenameGroupCommand { get; }
        public string RenameGroupTitle { get; }
        string SelectedGroupName { get; set; }
        IUserTreeItem SelectedGroupTree { get; set; }
    }
}
