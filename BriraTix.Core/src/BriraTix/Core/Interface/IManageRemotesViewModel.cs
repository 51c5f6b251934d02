/*
 * View model contract for managing remotes. It has a close command, a close method, a close event
 * and a hook to run after the window closes, with the combo box selection held as a string.
 */
using System;
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IManageRemotesViewModel
    {
        ICommand CloseManageRemotesCommand { get; }
        string SelectedValueComboBox { get; set; }
        void RunThisAfterClosingWindow();
        void CloseManageRemotes();
        event EventHandler CloseManageRemotesEvent;
    }
}
