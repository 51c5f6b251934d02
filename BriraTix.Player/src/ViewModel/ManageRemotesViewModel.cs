using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Player.ViewModel
{
    /// <summary>
    /// The manage remotes dialog: the learners whose remotes have not answered the question being
    /// asked. Closing it goes on with the course, the question ending for those who did not answer.
    /// </summary>
    public class ManageRemotesViewModel : ObservableObject, IManageRemotesViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private ICommand _closeManageRemotesCommand;
        private string _selectedValueComboBox;

        public ManageRemotesViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public event EventHandler CloseManageRemotesEvent;

        private IPlayerViewModel PlayerViewModel => _containerProvider.Resolve<IPlayerViewModel>();

        public ObservableCollection<IEnrolledUser> UnansweredUsers => PlayerViewModel.UnansweredUserList;

        public ICommand CloseManageRemotesCommand => _closeManageRemotesCommand ??= _containerProvider.Resolve<ICloseManageRemotesCommand>();

        /// <summary>The unanswered learner picked in the dialog, by id.</summary>
        public string SelectedValueComboBox
        {
            get => _selectedValueComboBox;
            set
            {
                _selectedValueComboBox = value;
                RaisePropertyChanged();
            }
        }

        public void CloseManageRemotes()
        {
            CloseManageRemotesEvent?.Invoke(this, EventArgs.Empty);
        }

        public void RunThisAfterClosingWindow()
        {
            var playerViewModel = PlayerViewModel;
            playerViewModel.CheckToSeeIfAllUsersAnswered(true);
            playerViewModel.StartPlayerAnsweringTimer();
            SelectedValueComboBox = null;
        }
    }
}
