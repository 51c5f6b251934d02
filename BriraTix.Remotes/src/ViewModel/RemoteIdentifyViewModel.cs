using Prism.Commands;
using Prism.Ioc;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;

namespace BriraTix.Remotes.ViewModel
{
    /// <summary>
    /// Backs the identify-remote screen: binding starts when the screen opens, a pressed remote's
    /// number shows on the identify display, and Close stops binding and goes back to the list.
    /// </summary>
    public class RemoteIdentifyViewModel : ObservableObject, IRemoteIdentifyViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _msgFile;
        private readonly RemoteIdentifyModel _identifyObj;

        public RemoteIdentifyViewModel(IContainerProvider containerProvider, IMessages messages)
        {
            _containerProvider = containerProvider;
            _msgFile = messages;
            _identifyObj = new RemoteIdentifyModel(_containerProvider);
            DisplayData = _containerProvider.Resolve<DisplayData>("DisplayDataIdentify");
            _identifyObj.IdentifyStartBinding();

            RemoteIdentifyCloseButton = new DelegateCommand(CloseIdentifyRemote, () => DisplayData.ButtonEnable);
            DisplayData.ButtonEnableChanged += (s, e) => RemoteIdentifyCloseButton.RaiseCanExecuteChanged();
        }

        public DelegateCommand RemoteIdentifyCloseButton { get; }

        public DisplayData DisplayData { get; }

        public string IdentifyRemoteCloseTitle => _msgFile.getMessage("Close");

        private void CloseIdentifyRemote()
        {
            _identifyObj.idClose_Click();
            _containerProvider.Resolve<IRemoteManageViewCommand>().Execute(null);
        }
    }
}
