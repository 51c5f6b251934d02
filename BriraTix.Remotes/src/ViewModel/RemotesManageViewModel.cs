/*
 * The list and its selection are not held here. Remotes and CurrentRemote read and write straight
 * through to the IRemotesModel passed in, the same way RemoteRemoveViewModel reads CurrentRemote
 * from its model. The commands are built elsewhere and injected, except ViewControlPanelCommand,
 * which is resolved lazily. Every label is looked up in IMessages each time it is read.
 */
using System.Windows.Data;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.ViewModel
{
    /// <summary>
    /// Backs the manage-remotes list: the remotes of the code file, the selected one (the remote the
    /// remove command removes), and the add, remove, identify and reset commands.
    /// </summary>
    public class RemotesManageViewModel : ObservableObject, IRemotesManageViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _msgFile;
        private readonly IRemotesModel _remotesModel;
        /// <summary>
        /// Backing field for ViewControlPanelCommand. It stays null until the first read of that
        /// property.
        /// </summary>
        private ICommand _viewControlPanelCommand;

        public RemotesManageViewModel(IContainerProvider containerProvider, IMessages messages, IRemotesModel remotesModel,
            IRemoteAddNewCommand remoteAddNewCommand, IRemoteRemoveCommand remoteRemoveCommand,
            IRemoteIdentifyCommand remoteIdentifyCommand, IRemoteResetCommand remoteResetCommand,
            IRemoteAdminUpdateCloseCommand closeCommand)
        {
            _containerProvider = containerProvider;
            _msgFile = messages;
            _remotesModel = remotesModel;
            RemoteAddNewCommand = remoteAddNewCommand;
            RemoteRemoveCommand = remoteRemoveCommand;
            RemoteIdentifyCommand = remoteIdentifyCommand;
            RemoteResetCommand = remoteResetCommand;
            CloseCommand = closeCommand;
        }

        public ICommand RemoteAddNewCommand { get; }
        public ICommand RemoteRemoveCommand { get; }
        public ICommand RemoteIdentifyCommand { get; }
        public ICommand RemoteResetCommand { get; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Resolved on first read: the control panel's command comes from its own module.
        /// </summary>
        public ICommand ViewControlPanelCommand => _viewControlPanelCommand ??= _containerProvider.Resolve<IViewControlPanelCommand>();

        /// <summary>
        /// Returns the model's view itself on each read, so sorting, filtering and current position
        /// belong to the model.
        /// </summary>
        public ListCollectionView Remotes => _remotesModel.Remotes;

        public Remote CurrentRemote
        {
            get { return _remotesModel.CurrentRemote; }
            // The value is stored in the model before the notification is raised, so bindings
            // re-read the model's value. The notification is raised even when the value has not
            // changed.
            set { _remotesModel.CurrentRemote = value; RaisePropertyChanged(nameof(CurrentRemote)); }
        }

        /// <summary>
        /// The label properties raise no change notification, so a new text appears only when a
        /// binding reads the property again.
        /// </summary>
        public string ManageRemotesText => _msgFile.getMessage("ManageRemotes");
        public string RemoteNumberText => _msgFile.getMessage("RemoteNumber");
        public string ShowAllText => _msgFile.getMessage("ShowAll");
        public string AddText => _msgFile.getMessage("ADD_REMOTE");
        public string RemoveText => _msgFile.getMessage("DynamicRemoveRemote");
        public string IdentifyText => _msgFile.getMessage("IdentifyRemote");
        public string ResetText => _msgFile.getMessage("Reset");
        public string CloseText => _msgFile.getMessage("Close");
    }
}
