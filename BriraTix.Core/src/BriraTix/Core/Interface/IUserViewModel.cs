/*
 * Exposes the user screen's bound collections, selection text and commands. It also declares four
 * calls invoked directly, one of them a key-event handler.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The user screen: enrolled users, groups and the facilitator.
    /// </summary>
    public interface IUserViewModel
    {
        /// <summary>
        /// These collections are get-only, so callers can change their contents but cannot replace
        /// them.
        /// </summary>
        ObservableCollection<IDbUser> EnrolledUsers { get; }
        ObservableCollection<IUserTreeItem> Groups { get; }
        string GroupName { get; set; }
        string GroupSelected { get; set; }
        IDbUser FacilitatorUser { get; set; }
        bool NextClickIsEnrollingFacilitator { get; set; }
        bool IsFocused { get; set; }
        ICommand EnrollMouseUserCommand { get; }
        ICommand ClickRemoveEnrolledUserCommand { get; }
        ICommand RestoreRemoteGroupViewCommand { get; }
        void RaiseGroupList();
        void ResetSearchBox();
        void RemoveWindowClosingEvent();
        /// <summary>
        /// Its signature matches WPF's KeyEventHandler, so the method can be attached to a key
        /// event directly.
        /// </summary>
        void DoBarcode(object sender, KeyEventArgs e);
    }
}
