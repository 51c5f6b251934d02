/*
 * Drives the add-remote screen: it starts binding through its own RemoteAddNewModel, resumes the
 * step under way whenever the connection comes back, and returns to the remotes management view on
 * close. Each connection event runs AddRecovery, which branches on the model's Stage string and,
 * for the timer stage, on its BsNextCommand. One DisplayData object, resolved by name, serves both
 * the bound view and the close command, which is enabled only while that object's ButtonEnable
 * flag is true.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;
using Prism.Commands;
using Prism.Ioc;
using System;

namespace BriraTix.Remotes.ViewModel
{
    public class RemoteAddNewViewModel : ObservableObject, IRemoteAddNewViewModel
    {
        #region Private Members

        /// <summary>
        /// Holds the Stage and BsNextCommand strings that recovery branches on; it is created here
        /// rather than resolved, so each view model gets its own.
        /// </summary>
        private readonly RemoteAddNewModel _addObj;
        private readonly IConnectionModel _connectionobj;
        private readonly IContainerProvider _containerProvider;
        private readonly DisplayData _displayDataObj;
        private readonly IMessages _msgFile;
        private readonly IRemotesModel _remoteobj;
        private DisplayData _displayData;
        private string _addRemoteTitle;
        private string _addRemoteCloseTitle;
#endregion Private Members

#region Constructors

        public RemoteAddNewViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;

            _connectionobj = _containerProvider.Resolve<IConnectionModel>();
            _remoteobj = _containerProvider.Resolve<IRemotesModel>();

            _connectionobj.ConnectionStatusChanged += (s, e) =>
            {
                AddRecovery();
            };

            // Created before the ButtonEnableChanged handler below is attached, because that
            // handler calls RaiseCanExecuteChanged on this command.
            RemoteAddCloseButton = new DelegateCommand(CloseAddRemote, CloseAddRemoteEnable);

            //add RemoteAddNewModel Object
            _addObj = new RemoteAddNewModel(_containerProvider);
            _addObj.AddStartBinding();

            _displayDataObj = _containerProvider.Resolve<DisplayData>("DisplayData");
            DisplayData = _displayDataObj;

            // Makes WPF re-query CloseAddRemoteEnable whenever the enable flag changes; without
            // this the close button would keep its first state.
            _displayDataObj.ButtonEnableChanged += (s, e) =>
            {
                RemoteAddCloseButton.RaiseCanExecuteChanged();
            };

            _msgFile = _containerProvider.Resolve<IMessages>();
        }

        #endregion Constructors

        #region Public Properties

       public DelegateCommand RemoteAddCloseButton { get; set; }

        /// <summary>
        /// Reads through to the remotes model on every access; this class raises no change
        /// notification for it.
        /// </summary>
        public RemotesList RLlist
        {
            get
            {
                return _remoteobj.CodeFileObject.RL;
            }
        }

        #endregion Public Properties

        #region Connection Handler

        // Method to update UI upon connection change
        public DisplayData DisplayData
        {
            get { return _displayData; }
            set
            {
                _displayData = value;
                RaisePropertyChanged(nameof(DisplayData));
            }
        }

        #endregion Connection Handler

        #region Recovery Handler

        // Method to handle recovery upon connection change
        private void AddRecovery()
        {
            // Only a reconnection triggers recovery; a dropped connection, or a Stage value not
            // listed below, does nothing.
            if (_connectionobj.IsConnected)
            {
                switch (_addObj.Stage)
                {
                    case ("Start"):
                        RecoveryStart();
                        break;

                    case ("Timer"):
                        RecoveryTimer();
                        break;

                    case ("Close"):
                        RecoveryClose();
                        break;

                    case ("Waiting"):
                        RecoveryWaiting();

                        break;
                }
            }
        }

        private void RecoveryWaiting()
        {
            // Restarts binding only; unlike the Start and Timer stages, the timer is not switched
            // on again.
            _addObj.StartBinding();
           
        }

        private void RecoveryClose()
        {
            //nothing to do
        }

        private void RecoveryTimer()
        {
            var mymsg = new RemoteAddMessages(_containerProvider);

            // Example: with "Single_SetOff" the remote at RemoteId first gets the one-second
            // set-off, then binding restarts, the display goes back to the default message and the
            // timer runs again; "Start_Binding" skips only the set-off. Any other value changes
            // nothing.
            switch (_addObj.BsNextCommand)
            {
                case ("Single_SetOff"):
                    _addObj.Remote_SingleSetOff_1Sec(_addObj.RemoteId);
                    _addObj.StartBinding();
                    _addObj.SetDisplayNormal(mymsg.Default);
                    _addObj.SetTimerOn();
                    break;

                case ("Start_Binding"):
                    _addObj.StartBinding();
                    _addObj.SetDisplayNormal(mymsg.Default);
                    _addObj.SetTimerOn();
                    break;
            }
        }

        private void RecoveryStart()
        {
            // Restarts binding and the timer without resetting the display message.
            _addObj.StartBinding();
            _addObj.SetTimerOn();
        }

        #endregion Recovery Handler

        #region Button Click

        private void CloseAddRemote()
        {
            // Clean up
            _addObj.addClose_Click();

            //Go back to the remotes management view
            var remoteManageViewCommand = _containerProvider.Resolve<IRemoteManageViewCommand>();
            // Navigation happens only after the model's close clean-up; the command is resolved at
            // click time and run with no parameter.
            remoteManageViewCommand.Execute(null);
        }

        #endregion Button Click

        #region Button Enable

        private bool CloseAddRemoteEnable()
        {
            return _displayDataObj.ButtonEnable;
        }

        #endregion Button Enable
        #region Local Methods For Messages

        /// <summary>
        /// The message is fetched on first read and cached; if getMessage returns null nothing is
        /// cached, so the lookup repeats on the next read.
        /// </summary>
        public string AddRemoteTitle => _addRemoteTitle ?? (_addRemoteTitle = _msgFile.getMessage("ADD_REMOTE"));

        public string AddRemoteCloseTitle => _addRemoteCloseTitle ?? (_addRemoteCloseTitle = _msgFile.getMessage("Close"));

        #endregion Local Methods For Messages
    }
}
