namespace BriraTix.Course.Commands;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.Model;
using Prism.Events;
using Prism.Ioc;

/// <summary>
/// The rename playlist command.
/// </summary>
public class RenamePlaylistCommand : IRenamePlaylistCommand
{
    /// <summary>
    /// Variable for Course View Model.
    /// </summary>
    private readonly ICourseViewModel _courseViewModel;

    /// <summary>
    /// The ICustomLogger.
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Represents the message file.
    /// </summary>
    private readonly IMessages _msgFile;

    /// <summary>
    /// The playlist event.
    /// </summary>
    private readonly UpdateStringEvent _playlistEvent;

    /// <summary>
    /// The menu tree helper.
    /// </summary>
    private readonly MenuTree _menuTree = new MenuTree();

    /// <summary>
    /// Provides a container interface that supports the resolution of services.
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// Variable of Edit playlist view model.
    /// </summary>
    private readonly IEditPlaylistViewModel _viewModel;

    /// <summary>
    /// Playlist new name.
    /// </summary>
    private string _newPlaylistName;

    /// <summary>
    /// Playlist tree
    /// </summary>
    private ITreeItem _playlistTree;

    /// <summary>
    /// The reserved playlist name information.
    /// </summary>
    private string _anotherReservedPlayListInformation;

    /// <summary>
    /// The enter playlist name information.
    /// </summary>
    private string _enterPlayListNameInformation;

    /// <summary>
    /// The save playlist information.
    /// </summary>
    private string _saveChangesPlayListInformation;

    /// <summary>
    /// The playlist information.
    /// </summary>
    private string _playListInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="RenamePlaylistCommand" /> class.
    /// </summary>
    /// <param name="containerProvider">Provider to resolve the singleton instance when field is not used.</param>
    /// <param name="vm">Edit playlist view model</param>
    /// <param name="courseViewModel">Course View Model</param>
    /// <param name="eventAggregator">EventAggregator variable</param>
    public RenamePlaylistCommand(IContainerProvider containerProvider, IEditPlaylistViewModel vm, ICourseViewModel courseViewModel, IEventAggregator eventAggregator)
    {
        // Services are resolved once here. Message strings are fetched lazily by the properties
        // below and cached after the first lookup.
        try
        {
            this._viewModel = vm;
            this._courseViewModel = courseViewModel;
            this._containerProvider = containerProvider;
            this._msgFile = this._containerProvider.Resolve<IMessages>();
            this._customLogger = this._containerProvider.Resolve<ICustomLogger>();
            this._playlistEvent = eventAggregator.GetEvent<UpdateStringEvent>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            this._customLogger.LogException(ex);
        }
    }

    /// <summary>
    ///  Gets the reserved playlist name information.
    /// </summary>
    private string AnotherReservedPlayListInformation => this._anotherReservedPlayListInformation ?? (this._anotherReservedPlayListInformation = this._msgFile.getMessage("ReservedPlaylistNameError"));

    /// <summary>
    ///  Gets the enter playlist name information.
    /// </summary>
    private string EnterPlayListNameInformation => this._enterPlayListNameInformation ?? (this._enterPlayListNameInformation = this._msgFile.getMessage("EnterPlaylistName"));

    /// <summary>
    ///  Gets the save changes information.
    /// </summary>
    private string SaveChangesPlayListInformation => this._saveChangesPlayListInformation ?? (this._saveChangesPlayListInformation = this._msgFile.getMessage("SaveChangesMessage"));

    /// <summary>
    ///  Gets the playlist information.
    /// </summary>
    private string PlayListInformation => this._playListInformation ?? (this._playListInformation = this._msgFile.getMessage("PlayListInformation"));

    /// <inheritdoc/>
    public bool CanExecute(object param)
    {
        return true;
    }

    /// <inheritdoc/>
    public event EventHandler CanExecuteChanged;

    /// <inheritdoc/>
    public void Execute(object param)
    {
        try
        {
            // The parameter must be the tree node being renamed. Any other type throws here and is
            // only logged by the catch below.
            this._playlistTree = (ITreeItem)param;
            this._newPlaylistName = this._viewModel.NewPlaylistName;

            // A null or empty name publishes the prompt through the string event and refocuses the
            // input. The dialog stays open because the close call below is not reached.
            if (string.IsNullOrEmpty(this._newPlaylistName))
            {
                this._playlistEvent.Publish(this.EnterPlayListNameInformation);
                this._viewModel.IsFocused = true;
            }
            else if (this._newPlaylistName.ToUpper() == "LAST PLAYLIST")
            {
                // The reserved name is matched case-insensitively, so "last playlist" is refused
                // too. This message goes to the dialog rather than through the event.
                this._viewModel.Msgs = this.AnotherReservedPlayListInformation;
                this._viewModel.IsFocused = true;
            }
            else
            {
                // Handle gracefully if already existing playlist is being renamed
                if (string.Compare(this._viewModel.SelectedPlaylistName, this._newPlaylistName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Renaming a playlist to its own name, even with different casing, skips the
                    // duplicate check. Otherwise the playlist would match itself and ask to be
                    // overwritten.
                    this.Rename_DoWork();
                }
                else
                {
                    // If the registered list is not a collection of playlists, nothing is renamed
                    // and the dialog stays open.
                    if (!(this._containerProvider.Resolve<IPlayList>("PlaylistList") is ObservableCollection<IDbPlaylist> playlists))
                    {
                        return;
                    }

                    // Names collide case-insensitively, so "Math" matches "MATH". The prompt shows
                    // the first stored spelling.
                    var playlistsWithSameName = playlists.Where(p => p.Name.ToUpper() == this._newPlaylistName.ToUpper()).Select(p => p.Name).ToArray();

                    if (!playlistsWithSameName.Any())
                    {
                        this.Rename_DoWork();
                    }
                    else
                    {
                       var messageBoxResult = WPFMessageBox.Show(this.SaveChangesPlayListInformation +
                                playlistsWithSameName.ElementAt(0) + this.PlayListInformation, "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                        switch (messageBoxResult)
                        {
                            case MessageBoxResult.OK:
                            {
                                // The existing node's index is found before anything is removed.
                                // The node is dropped before the rename, so two nodes never share
                                // the name. Rename_DoWork re-sorts afterwards.
                                ObservableCollection<object> playlistTree = this._containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");
                                int indexOfListToRemove = this._menuTree.FindName(this._newPlaylistName, playlistTree);
                                this._containerProvider.Resolve<IPlayList>("PlaylistList").RemovePlaylist(this._newPlaylistName);
                                playlistTree.RemoveAt(indexOfListToRemove);
                                this.Rename_DoWork();
                                // The same event carried the enter-name prompt; after an overwrite
                                // it receives an empty string.
                                this._playlistEvent.Publish(string.Empty);
                                break;
                            }
                        }
                    }
                }

                // Reached after a rename, an overwrite or a cancelled prompt, so cancelling closes
                // the dialog without renaming.
                this._viewModel.CloseViewCommand.Execute(null);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, and the dialog is left as it was.
            this._customLogger.LogExceptionMessage(ex);
        }
    }

    private void Rename_DoWork()
    {
        // The old name is read from the node, so the store must be renamed before the node's name
        // changes.
        this._containerProvider.Resolve<IPlayList>("PlaylistList").RenamePlaylist(this._playlistTree.ItemName, this._newPlaylistName);
        this._playlistTree.ItemName = this._newPlaylistName;

        // If an updated playlist is already selected, then update the _courseViewModel.PlaylistName and Bold the update playlist name in the tree list
        if (string.Compare(this._courseViewModel.PlaylistName, this._viewModel.SelectedPlaylistName, StringComparison.OrdinalIgnoreCase) == 0)
        {
            // The current playlist follows the rename only when it was the one being renamed. The
            // comparison is case-insensitive against the selected name as it was before this
            // method.
            this._courseViewModel.PlaylistName = this._newPlaylistName;
        }

        // Must come after the comparison above, which relies on the old selected name.
        this._viewModel.SelectedPlaylistName = this._newPlaylistName;
        // The renamed node stays at its old position until this sort runs.
        this._menuTree.BubbleSort(this._containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"));
    }
}
