namespace BriraTix.Course.Commands;

using Core.Events;
using Core.Interface;
using Core.Model;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CM = Model;
using System.Windows;
using Core.Infrastructure;

/// <summary>
/// Defines the <see cref="RemovePlaylistCommand" />
/// </summary>
public class RemovePlaylistCommand : IRemovePlaylistCommand
{
    #region Fields

    /// <summary>
    /// Defines the _customLogger
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Defines the _msgFile
    /// </summary>
    private readonly IMessages _msgFile;

    /// <summary>
    /// Defines the _containerProvider
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// Defines the _viewModel
    /// </summary>
    private readonly IEditPlaylistViewModel _viewModel;

    /// <summary>
    /// Defines the _reservedPlaylistNameDeleteInformation
    /// </summary>
    private string? _reservedPlaylistNameDeleteInformation;

    /// <summary>
    /// Defines the _deletePlayListInformation
    /// </summary>
    private string? _deletePlayListInformation;

    /// <summary>
    /// Defines the _menuTree
    /// </summary>
    private readonly CM.MenuTree _menuTree = new();
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="RemovePlaylistCommand"/> class.
    /// </summary>
    /// <param name="containerProvider">The containerProvider<see cref="IContainerProvider"/></param>
    /// <param name="vm">The vm<see cref="IEditPlaylistViewModel"/></param>
    public RemovePlaylistCommand(IContainerProvider containerProvider, IEditPlaylistViewModel vm)
    {
        try
        {
            _viewModel = vm;
            _containerProvider = containerProvider;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// The CanExecute
    /// </summary>
    /// <param name="param">The param<see cref="object"/></param>
    /// <returns>The <see cref="bool"/></returns>
    public bool CanExecute(object? param) => true;

    /// <summary>
    /// Defines the CanExecuteChanged
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// The Execute
    /// </summary>
    /// <param name="param">The param<see cref="object"/></param>
    public void Execute(object? param)
    {
        try
        {

            // In self-service mode deletion is refused. A warning is published through the event
            // aggregator instead of a dialog, and the method returns before the enrolled list is
            // touched.
            if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

                var e = eventAggregator.GetEvent<MessageEvent>();
                Core.Model.Message msg = new Core.Model.Message();

                msg.CreatedDateTime = System.DateTime.Now;

                msg.InformationalMessage = _msgFile.getMessage("NotAuthorizedError");
                msg.MessageBoxButton = MessageBoxButton.OK;
                msg.MessageBoxImage = MessageBoxImage.Warning;

                e.Publish(msg);
                return;
            }

            // The parameter must be a CM.TreeItem. Any other type throws here and is only logged.
            var playlistName = ((CM.TreeItem)param).ItemName;
            // Upper-casing makes the reserved-name check case-insensitive. "Last Playlist" is
            // never deleted, and the user is only warned.
            if (playlistName.ToUpper() == "LAST PLAYLIST")
            {
                _customLogger.LogMessageBox(ReservedPlaylistNameDeleteInformation, Category.Warn, Priority.Low);
                return;
            }
            else
            {
                var playListRemoveCollection = _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");

                // The tree position is looked up before confirming and is used by RemoveAt once
                // deletion is confirmed.
                var findPlay = _menuTree.FindName(playlistName, playListRemoveCollection);

                // The prompt text is loaded once and cached by the property.
                MessageBoxResult result = WPFMessageBox.Show(DeletePlayListInformation + " " + playlistName + "?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        // The stored playlist is removed first, then its tree entry, then the
                        // editor is closed.
                        _containerProvider.Resolve<IPlayList>("PlaylistList").RemovePlaylist(playlistName);
                        playListRemoveCollection.RemoveAt(findPlay);
                        _viewModel.CloseViewCommand.Execute(null);
                        break;
                    case MessageBoxResult.No:
                        // On No nothing is removed, and focus returns to the editor.
                        _viewModel.IsFocused = true;
                        return;
                    default:
                        return;
                }
            }

            // Runs only after the deletion was confirmed with Yes. Each enrolled
            // course is removed one at a time through the remove command. The list is resolved
            // again on every pass because that command shrinks it.
            while (_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Any())
            {
                var course = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").First();
                _containerProvider.Resolve<IRemoveEnrolledCourseCommand>().Execute(course);
            }
        }
        catch (Exception ex)
        {
            _customLogger.LogExceptionMessage(ex);
        }
    }

    /// <summary>
    /// Gets the ReservedPlaylistNameDeleteInformation
    /// </summary>
    private string ReservedPlaylistNameDeleteInformation => _reservedPlaylistNameDeleteInformation
    ??= _msgFile.getMessage("ReservedPlaylistError");

    /// <summary>
    /// Gets the DeletePlayListInformation
    /// </summary>
    private string DeletePlayListInformation => _deletePlayListInformation
    ??= _msgFile.getMessage("AreYouSureYouWantToDelete");
}
