/*
 * Binding surface of a new-user form: button captions, first name, last name and ID fields, two
 * focus flags, a message string, text brush and size, a click count, and save, close and
 * control-panel commands. The window-closing hook comes as a matching add and remove method pair.
 */
using System.Windows.Media;

namespace BriraTix.Core.Interface {
    using BriraTix.Core.Infrastructure;
    using System.Windows;
    using System.Windows.Input;

    public interface INewUserViewModel {

        string CancelButton { get; set; }
        string SaveButton { get; set; }
        ICommand CloseViewCommand { get; }
        bool IsFocused { get; set; }
        bool IsFocusedID { get; set; }
        string Msgs { get; set; }
        string NewFirstName { get; set; }
        string NewLastName { get; set; }
        ICommand NewUserCommand { get; }
        string NewUserID { get; set; }
        ICommand ViewControlPanelCommand { get; }
        Brush ForegroundColor { get; set; }
        float FontText { get; set; }
        int clickCount { get; set; }
        Visibility ViewControlPanelVisible { get; set; }
        bool ShowSingleUserAuthentication { get; set; }
        void AddWindowClosingEvent();
        void RemoveWindowClosingEvent();

    }
}
