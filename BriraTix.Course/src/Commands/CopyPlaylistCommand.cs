/*
 * Copies a playlist tree item under a new name taken from the edit-playlist view model. Execute
 * first checks the name. If it is empty, or if it matches an existing playlist name when case is
 * ignored, a prompt is published through UpdateStringEvent, the input is refocused and nothing is
 * changed. Otherwise a new tree item is built that carries the source's course items. It is added
 * to the container's "PlaylistTree" and "PlaylistList" registrations, and then the dialog is
 * closed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using BriraTix.Course.Model;
using Prism.Events;
using Prism.Ioc;


namespace BriraTix.Course.Commands
{
    public class CopyPlaylistCommand : ICopyPlaylistCommand
    {
        ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly PubSubEvent<string> _playlistEvent;
        private readonly IContainerProvider _containerProvider;
        private readonly MenuTree _menuTree = new MenuTree();
        private readonly IEditPlaylistViewModel _viewModel;

        private string _enterPlayListNameInformation;
        private string _playlistNameExistInformation;
        /// <summary>
        /// Both message strings are fetched from IMessages on first read and kept in their backing
        /// fields, so later reads skip the lookup.
        /// </summary>
        public string PlayListExistInformation => _playlistNameExistInformation ??= _msgFile.getMessage("ExistingPlaylistError");
        public string EnterPlayListNameInformation => _enterPlayListNameInformation ??=_msgFile.getMessage("EnterPlaylistName");
        public CopyPlaylistCommand(IContainerProvider containerProvider,
            IEditPlaylistViewModel vm, IEventAggregator eventAggregator)
        {
            try
            {
                _viewModel = vm;
                _containerProvider = containerProvider;
                _playlistEvent = eventAggregator.GetEvent<UpdateStringEvent>();
                _msgFile = _containerProvider.Resolve<IMessages>();
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }

        }
        /// <summary>
        /// Always true, and this class never raises CanExecuteChanged, so bound controls stay
        /// enabled; the name checks happen inside Execute.
        /// </summary>
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // The direct cast throws for a parameter that is not an ITreeItem; the catch below
                // logs it and nothing is changed.
                var item = (ITreeItem)param;
                var newPlaylistName = _viewModel.NewPlaylistName;
                // An empty name publishes the prompt and refocuses the input, returning early so
                // the dialog stays open for another try.
                if (string.IsNullOrEmpty(newPlaylistName))
                {
                    _playlistEvent.Publish(EnterPlayListNameInformation);
                    _viewModel.IsFocused = true;
                    return;
                }
                // The registered "PlaylistList" object must also be an
                // ObservableCollection<IDbPlaylist> for the duplicate check; if it is not, the
                // command quietly does nothing.
                if (_containerProvider.Resolve<IPlayList>("PlaylistList") is not ObservableCollection<IDbPlaylist> playlistList) { return; }
                // Both sides are upper-cased, so "Morning" and "MORNING" count as the same name
                // and the copy is refused.
                if (playlistList.Where(p => p.Name.ToUpper() == newPlaylistName.ToUpper()).Select(p => p.Name).Count() > 0)
                {
                    _playlistEvent.Publish(PlayListExistInformation);
                    _viewModel.IsFocused = true;
                    return;
                }

                // The copy keeps the source's self-service flag; IsPlaylist is a string and is set
                // to "true".
                var newDerivativePlaylist = new TreeItem(newPlaylistName)
                {
                    IsPlaylist = "true",
                    IsInSelfService = item.IsInSelfService
                };

                // The copy lists the same course items as the source, in the same order.
                foreach (IMenuCourseItem menuItem in item.MenuCourseItems)
                {
                    newDerivativePlaylist.MenuCourseItems.Add(menuItem);
                }

                var playlistTree = _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");
                // The new item is added to the shared tree before BubbleSort is called, so it is
                // already in the collection when that call runs.
                playlistTree.Add(newDerivativePlaylist);
                _menuTree.BubbleSort(_containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"));
                // Only the course ids go to AddPlaylist, as a deferred query that is evaluated
                // when AddPlaylist enumerates it.
                var menuCourseIds = newDerivativePlaylist.MenuCourseItems.Select(p => p.CourseId);
                _containerProvider.Resolve<IPlayList>("PlaylistList").AddPlaylist(newPlaylistName, menuCourseIds);
                // The dialog closes only after the tree and the playlist list are both updated; an
                // exception before this point leaves it open.
                _viewModel.CloseViewCommand.Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
