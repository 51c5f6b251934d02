/*
 * Saves the currently enrolled courses as a playlist under the name passed as the command
 * parameter. Empty names and "Last Playlist" in any casing are refused with a message in the save
 * view model. The value "QUATETRO-LASTPLAYLIST-QUATETRO" is mapped to "Last Playlist", which is
 * how that name gets saved. A new tree item is attached to each enrolled course's parent list. If
 * the name is new, the tree is added to the store and inserted at its sorted position. If the name
 * exists, UpdatePlaylist writes over the stored playlist after confirmation; a Cancel puts each
 * course's parent list back as it was.
 */
namespace BriraTix.Course.Commands;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.Model;
using Prism.Ioc;

/// <summary>
/// The save playlist command.
/// </summary>
public class SavePlaylistCommand : ISavePlaylistCommand
{
    /// <summary>
    /// Variable for Course View Model.
    /// </summary>
    private readonly ICourseViewModel _courseViewModel;

    /// <summary>
    /// Serves to log the messages when save playlist command is executed.
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Represents the message file.
    /// </summary>
    private readonly IMessages _msgFile;

    /// <summary>
    /// The menu tree helper.
    /// </summary>
    private readonly MenuTree _menuTree = new MenuTree();

    /// <summary>
    /// Provides a container interface that supports the resolution of services.
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// Variable of save playlist view model.
    /// </summary>
    private readonly ISavePlaylistViewModel _viewModel;

    /// <summary>
    /// Variable of enter playlist name information field.
    /// </summary>
    private string _enterPlayListNameInformation;

    /// <summary>
    /// Variable of another playlist name information field.
    /// </summary>
    private string _anotherReservedPlayListInformation;

    /// <summary>
    /// Variable of save playlist name information field.
    /// </summary>
    private string _saveChangesPlayListInformation;

    /// <summary>
    /// Variable of playlist name information field.
    /// </summary>
    private string _playListInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="SavePlaylistCommand" /> class.
    /// </summary>
    /// <param name="containerProvider">Provider to resolve the singleton instance when field is not used.</param>
    /// <param name="vm">Save playlist view model</param>
    /// <param name="courseViewModel">Course view model</param>
    public SavePlaylistCommand(IContainerProvider containerProvider, ISavePlaylistViewModel vm, ICourseViewModel courseViewModel)
    {
        try
        {
            this._viewModel = vm;
            this._courseViewModel = courseViewModel;
            this._containerProvider = containerProvider;
            this._msgFile = this._containerProvider.Resolve<IMessages>();
            this._customLogger = this._containerProvider.Resolve<ICustomLogger>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            this._customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// Gets the enter playlist name information.
    /// </summary>
    private string EnterPlayListNameInformation => this._enterPlayListNameInformation ?? (this._enterPlayListNameInformation = this._msgFile.getMessage("EnterPlaylistName"));

    /// <summary>
    /// Gets the reserved playlist name information.
    /// </summary>
    private string AnotherReservedPlayListInformation => this._anotherReservedPlayListInformation ?? (this._anotherReservedPlayListInformation = this._msgFile.getMessage("ReservedPlaylistNameError"));

    /// <summary>
    /// Gets the playlist save information.
    /// </summary>
    private string SaveChangesPlayListInformation => this._saveChangesPlayListInformation ?? (this._saveChangesPlayListInformation = this._msgFile.getMessage("SaveChangesMessage"));

    /// <summary>
    /// Gets the playlist information.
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
            // A null parameter falls into the empty-name branch below. A non-string parameter
            // throws on the cast and is logged by the catch.
            var newPlaylistName = (string)param;

            if (string.IsNullOrEmpty(newPlaylistName))
            {
                this._viewModel.Msgs = this.EnterPlayListNameInformation;
                this._viewModel.IsFocused = true;
            }
            else
            {
                var upperCasePlaylistName = newPlaylistName.ToUpper();
                if (upperCasePlaylistName == "LAST PLAYLIST")
                {
                    this._viewModel.Msgs = this.AnotherReservedPlayListInformation;
                    this._viewModel.IsFocused = true;
                }
                else
                {
                    // The mapping happens after the reserved-name check, so this value is the one
                    // input that saves under "Last Playlist".
                    if (upperCasePlaylistName == "QUATETRO-LASTPLAYLIST-QUATETRO")
                    {
                        newPlaylistName = "Last Playlist";
                    }

                    // The "is { }" pattern is false for null, so a null enrolled list ends the
                    // command with no changes.
                    if (!(this._containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList") is { } enrolledCourses))
                    {
                        return;
                    }

                    // Select is deferred, so the ids are read from enrolledCourses only when the
                    // store call enumerates them.
                    var courseIds = enrolledCourses.Select(p => p.CourseId);

                    ObservableCollection<object> playlistTree = this._courseViewModel.PlaylistTrees;
                    var newPlaylistTree = new TreeItem(newPlaylistName);
                    var replacedParents = new List<(IMenuCourseItem course, int index, object parent)>();
                    foreach (var course in enrolledCourses)
                    {
                        // Each course's parent list is searched for tree items whose ItemName
                        // equals the new name exactly, with case-sensitive comparison.
                        var existingPlaylists = ((List<object>)course.ParentTreeNode).Select(c => new { c, treeItem = c as ITreeItem }).Where(b => b.treeItem != null && b.treeItem.ItemName == newPlaylistTree.ItemName).Select(b => b.c).ToArray();

                        if (existingPlaylists.Any())
                        {
                            // The first match and its position are recorded for a possible Cancel,
                            // and only that match is removed. The new tree is then appended at the
                            // end. For example, parents [A, P, B] record (1, P), become [A, B],
                            // and then [A, B, N].
                            replacedParents.Add((course, ((List<object>)course.ParentTreeNode).IndexOf(existingPlaylists[0]), existingPlaylists[0]));
                            ((List<object>)course.ParentTreeNode).Remove(existingPlaylists.ToList()[0]);
                        }

                        ((List<object>)course.ParentTreeNode).Add(newPlaylistTree);
                        newPlaylistTree.MenuCourseItems.Add(course);
                    }

                    newPlaylistTree.IsPlaylist = "true";
                    // The sorted insert position is computed before the store lookup and is used
                    // only when the name is new.
                    int index = _menuTree.FindSpotInListToInsertNewName(newPlaylistName, playlistTree);
                    if (!(this._containerProvider.Resolve<IPlayList>("PlaylistList") is ObservableCollection<IDbPlaylist> playlists))
                    {
                        return;
                    }

                    // This lookup ignores case, unlike the tree match above. A new "Math"
                    // therefore finds a stored "MATH", and the prompt shows the stored spelling of
                    // the first hit.
                    var playlistsWithSameName = playlists.Where(p => p.Name.ToUpper() == newPlaylistName.ToUpper()).Select(p => p.Name).ToArray();

                    if (!playlistsWithSameName.Any())
                    {
                        // For a new name, the store entry is added first and the tree is inserted
                        // at its sorted index. The tree then becomes the current and only enrolled
                        // playlist before the view closes.
                        this._containerProvider.Resolve<IPlayList>("PlaylistList").AddPlaylist(newPlaylistName, courseIds);
                        playlistTree.Insert(index, newPlaylistTree);
                        this._courseViewModel.PlaylistName = newPlaylistName;
                        foreach (var tree in playlistTree)
                        {
                            if (tree is ITreeItem treeItem && treeItem != newPlaylistTree)
                            {
                                treeItem.LibraryEnrolled = false;
                            }
                        }

                        newPlaylistTree.LibraryEnrolled = true;
                        this._viewModel.CloseViewCommand.Execute(null);
                    }
                    else
                    {
                        // Only the mapped "Last Playlist" name reaches this branch. It overwrites
                        // the stored playlist without asking for confirmation.
                        if (newPlaylistName.ToUpper() == "LAST PLAYLIST")
                        {
                            this.UpdatePlaylist(newPlaylistName, newPlaylistTree, courseIds);
                        }
                        else
                        {
                            var messageBoxResult = WPFMessageBox.Show(this.SaveChangesPlayListInformation +
                                            playlistsWithSameName.ElementAt(0) + this.PlayListInformation, "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                            switch (messageBoxResult)
                            {
                                case MessageBoxResult.OK:
                                    this.UpdatePlaylist(newPlaylistName, newPlaylistTree, courseIds);
                                    this._viewModel.CloseViewCommand.Execute(null);
                                    break;
                                case MessageBoxResult.Cancel:
                                    // The rollback first removes the new tree from each course's
                                    // parent list. It then reinserts each recorded tree at its old
                                    // index. For example, [A, B, N] becomes [A, B], and inserting
                                    // P at 1 restores [A, P, B].
                                    foreach (var course in enrolledCourses)
                                    {
                                        ((List<object>)course.ParentTreeNode).Remove(newPlaylistTree);
                                    }

                                    foreach (var replaced in replacedParents)
                                    {
                                        ((List<object>)replaced.course.ParentTreeNode).Insert(replaced.index, replaced.parent);
                                    }

                                    // Focus returns to the name field so that another name can be
                                    // entered.
                                    this._viewModel.IsFocused = true;
                                    break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this._customLogger.LogExceptionMessage(ex);
        }
    }

    /// <summary>
    /// Overwrites an existing playlist. It finds the old tree's position by name, replaces the
    /// stored course ids, and places the new tree in that same slot. It then re-sorts the
    /// collection and makes the new tree the current, enrolled playlist.
    /// </summary>
    private void UpdatePlaylist(string newPlaylistName, ITreeItem newPlaylistTree, IEnumerable<string> coursesInBinIDs)
    {
        ObservableCollection<object> playlistTree = this._courseViewModel.PlaylistTrees;
        // The index is found before the store update and then used right away for RemoveAt and
        // Insert. The replacement therefore keeps the old slot until BubbleSort runs.
        int indexOfListToRemove = this._menuTree.FindName(newPlaylistName, playlistTree);
        this._containerProvider.Resolve<IPlayList>("PlaylistList").UpdatePlaylist(newPlaylistName, coursesInBinIDs);
        playlistTree.RemoveAt(indexOfListToRemove);
        playlistTree.Insert(indexOfListToRemove, newPlaylistTree);
        this._menuTree.BubbleSort(playlistTree);
        this._courseViewModel.PlaylistName = newPlaylistName;
        // Trees are compared by reference, so only the new tree keeps its flag. The old tree of
        // the same name has already been removed from the collection.
        foreach (var tree in playlistTree)
        {
            if (tree is ITreeItem treeItem && treeItem != newPlaylistTree)
            {
                treeItem.LibraryEnrolled = false;
            }
        }

        newPlaylistTree.LibraryEnrolled = true;
    }
}
