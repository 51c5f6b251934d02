/*
 * Implements a WPF command that takes a user out of the active enrolled set in two steps. Execute
 * receives the grid's selected-user list, keeps its first entry in fields, fills the popup text on
 * the player view model and shows a borderless modal window. A one-shot handler on
 * CloseRemovePopupViewEvent closes that window. DeleteUser, called separately, works on the stored
 * user: it runs the remove command on the matching database user, marks the user inactive, updates
 * the web view, group list and popup, and sends a serial signal. Execute must run first, because
 * DeleteUser reads the fields it sets.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Alchemy.WebView.Models;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UserPropertiesModel = Alchemy.WebView.Models.UserPropertiesModel;

namespace BriraTix.Player.Commands
{
    public class RemovePlayerEnrolledUserCommand: IRemovePlayerEnrolledUserCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IPlayerViewModel _playerViewModel;
        private readonly ISerialClass _quatetroSerial;
        private readonly IConnectionModel _baseStationConnected;

        private readonly IMessages _msgFile;
        private readonly ICustomLogger _customLogger;
        private IWebViewControlService _webViewControlService;

        /// <summary>
        /// Set by Execute and read later by DeleteUser; this is the only state shared between the
        /// two calls.
        /// </summary>
        private IEnrolledUser _userSelected;
        private IEnrolledUser _item;
        private IEnrolledUserList _selectedUsers;
        private string _removeCourseInformation;
        private string _removeUserfromCourseMessage;
        private string _baseStationDisconnectedInformation;
        private string _genericErrorMessage;

        /// <summary>
        /// True only when more than one user is active and no update is pending. For example, two
        /// active users give true and one gives false, so the last active user cannot be removed.
        /// </summary>
        public bool CanExecute( object parameter )
        {
            return _playerViewModel.UserEnrolledList.Count(p => p.UserActive) > 1 && !_playerViewModel.UpdatingUserInCP;
        }
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Each text is read from the message file on first use and then cached; ??= means a null
        /// result is fetched again on the next read.
        /// </summary>
        private string RemoveCourseInformation =>
            _removeCourseInformation ??= _msgFile.getMessage( "RemoveCourseInformation" );
        private string RemoveUserfromCourseMessage =>
            _removeUserfromCourseMessage ??= _msgFile.getMessage( "RemoveUserfromCourseMessage" );
        private string BaseStationDisconnectedInformation =>
            _baseStationDisconnectedInformation ??= _msgFile.getMessage( "BaseStationDisconnectedInformation" );
        private string GenericErrorMessage => _genericErrorMessage ??= _msgFile.getMessage( "GenericErrorText" );

        public RemovePlayerEnrolledUserCommand(
            IContainerProvider containerProvider,
            IPlayerViewModel playerViewModel,
            ISerialClass serialClass,
            IConnectionModel connectionModel,
            IMessages messages,
            ICustomLogger customLogger,
            IWebViewControlService webViewControlService)
        {
            _containerProvider = containerProvider;
            _quatetroSerial = serialClass;
            _baseStationConnected = connectionModel;
            _playerViewModel = playerViewModel;
            _msgFile = messages;
            _customLogger = customLogger;
            _webViewControlService = webViewControlService;
        }

        public void Execute( object user )
        {
            try
            {
                // A null argument, one that is not an IEnrolledUserList, or an empty list returns
                // without showing anything.
                if ( user == null ) return;

                var dataGridSelectedUsers = user as IEnrolledUserList;

                if ( dataGridSelectedUsers == null ) return;

                _selectedUsers = dataGridSelectedUsers;

                if ( !( _selectedUsers.Count > 0 ) ) return;

                _customLogger.Log( "QUATETRO tracker -- Setup remove player enrolled user dialog.", Category.Info, Priority.High );

                // Only the first selected user is handled, even when the grid passes several.
                _item = _selectedUsers.First();
                _userSelected = _selectedUsers.First();

                _playerViewModel.PopupMsg = RemoveCourseInformation;
                _playerViewModel.PopupFirstName = _userSelected.FirstName;
                _playerViewModel.PopupLastName = _userSelected.LastName;

                _playerViewModel.StatusTopLeftRemoveDisplayRemote = true;
                _playerViewModel.IsCloseButtonEnabled = true;
                _playerViewModel.IsOKButtonEnabled = true;

                // The owner is the single active window, or null when no window is active.
                var win = new Window
                {
                    Content = new RemovePopupView(_containerProvider.Resolve<IPlayerViewModel>()),
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    AllowsTransparency = true,
                    Background = Brushes.Transparent,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.Windows.Cast<Window>().SingleOrDefault( x => x.IsActive ),
                    Name = "RemovePlayer",
                };

                // Declared before it is assigned so the lambda can refer to itself and
                // unsubscribe.
                EventHandler handler = null;

                handler = ( a, e ) =>
                {
                    // Unsubscribing first makes the handler run once, so a later raise of the
                    // event does not reach this closed window.
                    _containerProvider.Resolve<IPlayerViewModel>().CloseRemovePopupViewEvent -= handler;

                    if ( win == null ) return;

                    _customLogger.Log( "QUATETRO tracker -- Close remove player enrolled user dialog.", Category.Info, Priority.High );

                    win.Close();
                };

                _containerProvider.Resolve<IPlayerViewModel>().CloseRemovePopupViewEvent += handler;

                _customLogger.Log( "QUATETRO tracker -- Open remove player enrolled user dialog.", Category.Info, Priority.High );
                // ShowDialog blocks until the handler closes the window, so Execute returns only
                // after the popup is gone.
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure while setting up or showing the popup is logged and reported with
                // the generic error text.
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        public void DeleteUser()
        {
            try
            {
                // When the base station is disconnected, only a warning is shown and no user data
                // changes.
                if (_baseStationConnected.IsConnected)
                {
                    // The database record is matched to the selected user by its Remote value.
                    var deleteDbUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>( "UsersEnrolledList" )
                        .Where( p => p.Remote == _item.Remote );

                    _containerProvider.Resolve<IRemoveEnrolledUserCommand>().Execute( deleteDbUser.FirstOrDefault() );

                    _item.UserActive = false;

                    // Setting this makes CanExecute return false, which blocks another removal
                    // while this one is in progress.
                    _playerViewModel.UpdatingUserInCP = true;

                    // Sends only Active = false for this user's Id to the web view.
                    _webViewControlService.UpdateUser(
                        _item.Id,
                        new UserPropertiesModel
                        {
                            Active = false
                        }
                    );

                    _playerViewModel.UnansweredUserList.Remove( _item );
                    // Both popup buttons are disabled here; the close button is enabled again
                    // below once the removal message is set.
                    _playerViewModel.IsOKButtonEnabled = false;
                    _playerViewModel.IsCloseButtonEnabled = false;

                    CursorChanger.SetCursor( Cursors.Wait );

                    var selectedValueComboBoxIndex =
                        _containerProvider.Resolve<IManageRemotesViewModel>().SelectedValueComboBox;

                    // Swaps the popup text from the confirmation prompt to the removal message.
                    _playerViewModel.PopupMsg = RemoveUserfromCourseMessage;

                    _playerViewModel.IsCloseButtonEnabled = true;
                    _playerViewModel.StatusTopLeftRemoveDisplayRemote = false;
                    // Removes the user's Id from the group named "LAST GROUP".
                    _containerProvider.Resolve<IGroupList>( "GroupList" ).DeleteUserFromGroup( "LAST GROUP", _item.Id );

                    _quatetroSerial.Remote_Set_Answer_Red_Short();

                    CursorChanger.SetCursor( null );
                }
                else
                {
                    _customLogger.LogMessageBox( BaseStationDisconnectedInformation, Category.Warn, Priority.High );
                }
            }
            catch (Exception e)
            {
                // Errors from any step are logged and shown with the generic text; steps already
                // done before the error stay applied.
                _customLogger.LogExceptionDisplayCustomText( e, GenericErrorMessage );
            }
        }
    }
}
