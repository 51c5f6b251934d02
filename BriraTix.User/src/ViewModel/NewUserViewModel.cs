/*
 * Holds the values the new-learner form binds to: name and id fields, focus flags, message text,
 * text colour and size, and the visibility of the control panel. Labels come from the message
 * file; commands are resolved anew on each read of their property. AddWindowClosingEvent attaches
 * a Closing handler to the message file's child window that sets clickCount back to 0, and
 * RemoveWindowClosingEvent detaches it from the same window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The new-learner form. Save runs in two steps counted by clickCount: the first asks to confirm,
/// the second stores the learner (see NewUserCommand).
/// </summary>
public class NewUserViewModel : ObservableObject, INewUserViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    private string _cancelButton;
    private string _saveButton;
    private bool _isFocused;
    private bool _isFocusedID;
    /// <summary>
    /// The message and the three fields start empty.
    /// </summary>
    private string _msgs = "";
    private string _newFirstName = "";
    private string _newLastName = "";
    private string _newUserID = "";
    /// <summary>
    /// Black text at size 12 until the form changes them.
    /// </summary>
    private Brush _foregroundColor = Brushes.Black;
    private float _fontText = 12;
    private Visibility _viewControlPanelVisible = Visibility.Visible;
    /// <summary>
    /// The window the handler was attached to, so removal detaches from that same window even if
    /// ChildWindow has changed since.
    /// </summary>
    private Window _objChildWindow;

    public NewUserViewModel(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
        _cancelButton = _msgFile.getMessage("Close");
        _saveButton = _msgFile.getMessage("Save");
    }

    public string CancelButton
    {
        get => _cancelButton;
        set { _cancelButton = value; RaisePropertyChanged("CancelButton"); }
    }

    public string SaveButton
    {
        get => _saveButton;
        set { _saveButton = value; RaisePropertyChanged("SaveButton"); }
    }

    public bool IsFocused
    {
        get => _isFocused;
        set { _isFocused = value; RaisePropertyChanged("IsFocused"); }
    }

    public bool IsFocusedID
    {
        get => _isFocusedID;
        set { _isFocusedID = value; RaisePropertyChanged("IsFocusedID"); }
    }

    public string Msgs
    {
        get => _msgs;
        set { _msgs = value; RaisePropertyChanged("Msgs"); }
    }

    public string NewFirstName
    {
        get => _newFirstName;
        set { _newFirstName = value; RaisePropertyChanged("NewFirstName"); }
    }

    public string NewLastName
    {
        get => _newLastName;
        set { _newLastName = value; RaisePropertyChanged("NewLastName"); }
    }

    public string NewUserID
    {
        get => _newUserID;
        set { _newUserID = value; RaisePropertyChanged("NewUserID"); }
    }

    public Brush ForegroundColor
    {
        get => _foregroundColor;
        set { _foregroundColor = value; RaisePropertyChanged("ForegroundColor"); }
    }

    public float FontText
    {
        get => _fontText;
        set { _fontText = value; RaisePropertyChanged("FontText"); }
    }

    /// <summary>
    /// The number of save presses so far; closing the form window sets it back to 0.
    /// </summary>
    public int clickCount { get; set; }

    public Visibility ViewControlPanelVisible
    {
        get => _viewControlPanelVisible;
        set { _viewControlPanelVisible = value; RaisePropertyChanged("ViewControlPanelVisible"); }
    }

    public bool ShowSingleUserAuthentication { get; set; }

    public string AddUserTitle => _msgFile.getMessage("AddNewUser");
    public string FirstNameText => _msgFile.getMessage("FirstName");
    public string LastNameText => _msgFile.getMessage("LastName");
    public string UserIDText => _msgFile.getMessage("EmployeeID");

    public ICommand CloseViewCommand => Resolve<ICloseNewUserViewCommand>(_containerProvider);
    public ICommand NewUserCommand => Resolve<INewUserCommand>(_containerProvider);
    public ICommand ViewControlPanelCommand => Resolve<IViewControlPanelCommand>(_containerProvider);

    /// <summary>
    /// Closing the form window with its close button starts the next form at the confirmation
    /// step again.
    /// </summary>
    public void AddWindowClosingEvent()
    {
        // Only a Window is hooked; any other value attaches nothing. Each call adds one more
        // handler, and each remove takes one away.
        if (_msgFile.ChildWindow is Window objChildWindow)
        {
            _objChildWindow = objChildWindow;
            _objChildWindow.Closing += ChildWindow_Closing;
        }
    }

    public void RemoveWindowClosingEvent()
    {
        // Does nothing when no window was hooked.
        if (_objChildWindow != null)
            _objChildWindow.Closing -= ChildWindow_Closing;
    }

    private void ChildWindow_Closing(object sender, CancelEventArgs e)
    {
        // e.Cancel is left untouched, so the window still closes.
        clickCount = 0;
    }
}
