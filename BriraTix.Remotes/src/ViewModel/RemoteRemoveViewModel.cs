/*
 * The question text is built on every read from RemoteRemoveMessages and the CurrentRemote of the
 * IRemotesModel given to the constructor. Yes runs RemoteRemoveModel with the container and then
 * navigates. No only navigates. Navigation resolves IRemoteManageViewCommand from the container at
 * the moment it is needed.
 */
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;
using Prism.Commands;
using Prism.Ioc;

namespace BriraTix.Remotes.ViewModel
{
    /// <summary>
    /// Backs the remove-remote question: Yes removes the current remote from the code file, and
    /// either answer goes back to the manage-remotes list.
    /// </summary>
    public class RemoteRemoveViewModel : ObservableObject, IRemoteRemoveViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _msgFile;
        private readonly IRemotesModel _remotesModel;

        public RemoteRemoveViewModel(IContainerProvider containerProvider, IMessages messages, IRemotesModel remotesModel)
        {
            _containerProvider = containerProvider;
            _msgFile = messages;
            _remotesModel = remotesModel;
            RemoveRemoteYesCommand = new DelegateCommand(RemoveRemote);
            RemoveRemoteNoCommand = new DelegateCommand(BackToManageRemotes);
        }

        public ICommand RemoveRemoteYesCommand { get; }
        public ICommand RemoveRemoteNoCommand { get; }

        /// <summary>
        /// A new RemoteRemoveMessages is made on each read. With no current remote the
        /// null-conditional gives null, which concatenates as empty, so the text ends in the
        /// prefix, a space and "?".
        /// </summary>
        public string RemoveRemoteText => new RemoteRemoveMessages(_containerProvider).RemoveRemote + " " + _remotesModel.CurrentRemote?.RemoteNumber + "?";
        public string YesText => _msgFile.getMessage("Yes");
        public string NoText => _msgFile.getMessage("No");

        private void RemoveRemote()
        {
            new RemoteRemoveModel().RemoveRemote(_containerProvider);
            // Navigation comes after RemoveRemote returns, so the list is opened only once the
            // removal call has finished.
            BackToManageRemotes();
        }

        private void BackToManageRemotes()
        {
            // The command is resolved on every call rather than kept in a field; Execute is passed
            // null.
            _containerProvider.Resolve<IRemoteManageViewCommand>().Execute(null);
        }
    }
}
