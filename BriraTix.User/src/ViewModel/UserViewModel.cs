/*
 * Drives the participant screen. The learner list, enrolled list, group tree and group combo list
 * are named container registrations, so changes made by other classes appear here without copying.
 * The default view of the learner list gets a filter, ShowUser, which combines the selected group
 * and the search text. Setting either property, or calling RaiseGroupList after group changes,
 * refreshes that view. DoBarcode handles a scanned badge: it looks the learner up among all ten
 * barcode slots, closes the badge view, and then signs the learner in at the kiosk or enrolls
 * them, depending on the self-service setting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The participant screen: the learner list (searched by name and filtered by group), the
/// learners enrolled in the session, the session group and the facilitator. Shared by the user,
/// player and presentation regions.
/// </summary>
public class UserViewModel : ObservableObject, IUserViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    private IDbUser _facilitatorUser;
    private IDbUser _enrolledUserSelected;
    private string _groupName = "";
    private string _groupSelected;
    private string _searchText = "";
    private bool _isFocused;
    private bool _nextClickIsEnrollingFacilitator;

    public UserViewModel(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
        // These are container registrations looked up by name, so this view model and every other
        // class resolving the same names work on the same collection objects.
        Users = containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
        EnrolledUsers = containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
        Groups = containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
        ComboGroupList = containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList");
        // The filter is set on the default view, which every binding made directly to Users
        // shares, so ShowUser decides what any of those lists shows.
        CollectionViewSource.GetDefaultView(Users).Filter = ShowUser;
    }

    public ObservableCollection<IDbUser> Users { get; }
    public ObservableCollection<IDbUser> EnrolledUsers { get; }
    public ObservableCollection<IUserTreeItem> Groups { get; }
    public ObservableCollection<string> ComboGroupList { get; }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Null becomes "", so ShowUser can read _searchText.Length without a null check.
            _searchText = value ?? "";
            RaisePropertyChanged("SearchText");
            // Refresh runs ShowUser again for every learner, so the list follows each keystroke.
            CollectionViewSource.GetDefaultView(Users).Refresh();
        }
    }

    /// <summary>The group whose members the learner list shows; null shows everyone.</summary>
    public string GroupSelected
    {
        get => _groupSelected;
        set
        {
            _groupSelected = value;
            RaisePropertyChanged("GroupSelected");
            CollectionViewSource.GetDefaultView(Users).Refresh();
        }
    }

    public string GroupName
    {
        get => _groupName;
        set { _groupName = value; RaisePropertyChanged("GroupName"); }
    }

    public IDbUser FacilitatorUser
    {
        get => _facilitatorUser;
        set { _facilitatorUser = value; RaisePropertyChanged("FacilitatorUser"); }
    }

    public bool NextClickIsEnrollingFacilitator
    {
        get => _nextClickIsEnrollingFacilitator;
        set { _nextClickIsEnrollingFacilitator = value; RaisePropertyChanged("NextClickIsEnrollingFacilitator"); }
    }

    public IDbUser EnrolledUserSelected
    {
        get => _enrolledUserSelected;
        set { _enrolledUserSelected = value; RaisePropertyChanged("EnrolledUserSelected"); }
    }

    public bool IsFocused
    {
        get => _isFocused;
        set { _isFocused = value; RaisePropertyChanged("IsFocused"); }
    }

    public string GroupText => _msgFile.getMessage("Group");
    public string StudentsText => _msgFile.getMessage("Students");
    public string FacilitatorText => _msgFile.getMessage("FacilitatorColon");
    public string SaveGroupText => _msgFile.getMessage("SaveGroup");
    public string RestoreLastGroupText => _msgFile.getMessage("RestoreLastGroup");
    public string RemoveText => _msgFile.getMessage("Remove");
    public string ScanUserBadgeText => _msgFile.getMessage("ScanUserBadge");
    public string CancelText => _msgFile.getMessage("Cancel");

    public ICommand ViewUserCommand => Resolve<IViewUserCommand>(_containerProvider);
    public ICommand EnrollMouseUserCommand => Resolve<IEnrollMouseUserCommand>(_containerProvider);
    public ICommand ClickRemoveEnrolledUserCommand => Resolve<IRemoveEnrolledUserCommand>(_containerProvider);
    public ICommand RestoreRemoteGroupViewCommand => Resolve<IRestoreRemoteGroupViewCommand>(_containerProvider);
    public ICommand RestoreLastGroupCommand => Resolve<IRestoreLastGroupCommand>(_containerProvider);
    public ICommand SaveGroupViewCommand => Resolve<ISaveGroupViewCommand>(_containerProvider);
    public ICommand RemoveGroupFilterCommand => Resolve<IRemoveGroupFilterCommand>(_containerProvider);
    public ICommand FacilitatorViewCommand => Resolve<IFacilitatorViewCommand>(_containerProvider);
    public ICommand CloseBadgeRegistrationViewCommand => Resolve<ICloseBadgeRegistrationViewCommand>(_containerProvider);

    /// <summary>
    /// Called after the groups changed: the group pickers and the group filter are read again.
    /// </summary>
    public void RaiseGroupList()
    {
        // A property change for the same collection object makes bindings read it again, for
        // example after a group was renamed or saved.
        RaisePropertyChanged("ComboGroupList");
        RaisePropertyChanged("Groups");
        // Group membership may have changed, so the group filter is applied again.
        CollectionViewSource.GetDefaultView(Users).Refresh();
    }

    public void ResetSearchBox()
    {
        // Goes through the setter so the view is refreshed as well as emptied.
        SearchText = "";
    }

    /// <summary>
    /// The user screens hook no closing handler of their own on the child window, so there is
    /// nothing to detach before it is closed.
    /// </summary>
    public void RemoveWindowClosingEvent()
    {
    }

    /// <summary>
    /// A scanned badge ends with Enter. The learner holding that barcode signs in at the kiosk in
    /// self-service mode, otherwise is enrolled in the session.
    /// </summary>
    public void DoBarcode(object sender, KeyEventArgs e)
    {
        // Any other key returns at once so the scanner's characters keep going into the box; a
        // sender that is not a TextBox is ignored.
        if (e.Key != Key.Enter || sender is not TextBox barcodeTextBox)
            return;
        var barcode = barcodeTextBox.Text.Trim();
        // The box is emptied before the lookup, so the next scan starts clean even when this one
        // matches nobody.
        barcodeTextBox.Text = string.Empty;
        if (barcode.Length == 0)
            return;

        // Searches the whole Users collection rather than the filtered view, so a learner hidden
        // by the current search or group still matches their badge.
        var user = Users.FirstOrDefault(p => HasBarcode(p, barcode));
        if (user == null)
        {
            // An unknown badge only warns; the badge view stays open because it is closed only
            // after a match.
            WPFMessageBox.Show(_msgFile.getMessage("IncorrectLastNameOrID"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        CloseBadgeRegistrationViewCommand.Execute(null);
        // The setting is compared with "yes" ignoring case, so "YES" also selects self-service;
        // any other value enrolls the learner in the session.
        if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode")
            .Equals("yes", StringComparison.InvariantCultureIgnoreCase))
        {
            _containerProvider.Resolve<IKioskViewModel>().Authenticate(user);
        }
        else
        {
            ViewUserCommand.Execute(user);
        }
    }

    /// <summary>
    /// Compares the scan with all ten barcode slots, ignoring case in the current culture. For
    /// example, a scan of "ab12" matches a slot holding "AB12". An empty slot never matches,
    /// because empty scans return earlier.
    /// </summary>
    private static bool HasBarcode(IDbUser user, string barcode)
    {
        return new[]
        {
            user.BarcodeID1, user.BarcodeID2, user.BarcodeID3, user.BarcodeID4, user.BarcodeID5,
            user.BarcodeID6, user.BarcodeID7, user.BarcodeID8, user.BarcodeID9, user.BarcodeID10
        }.Any(p => string.Equals(p, barcode, StringComparison.CurrentCultureIgnoreCase));
    }

    private bool ShowUser(object item)
    {
        // Items that are not learners are hidden.
        if (item is not IDbUser user)
            return false;
        // The group list is resolved by name on each call. With a group chosen, a learner outside
        // it is hidden before the search text is checked.
        if (!string.IsNullOrEmpty(GroupSelected)
            && !_containerProvider.Resolve<IGroupList>("GroupList").IsUserInGroup(user.StudentNumber, GroupSelected))
            return false;
        // An empty search shows every learner that passed the group check. Otherwise the text may
        // occur anywhere in the last name, first name or student number, ignoring case, and a null
        // field counts as empty. For example, "an" shows a learner named "Hansen" or one whose
        // student number is "AN-04".
        return _searchText.Length == 0
               || (user.LastName ?? "").Contains(_searchText, StringComparison.CurrentCultureIgnoreCase)
               || (user.FirstName ?? "").Contains(_searchText, StringComparison.CurrentCultureIgnoreCase)
               || (user.StudentNumber ?? "").Contains(_searchText, StringComparison.CurrentCultureIgnoreCase);
    }
}
