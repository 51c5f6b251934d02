/*
 * Switches the course view to the stored "Last Playlist". Unless self-service mode is on, it
 * checks that the playlist store holds an entry of that name and makes it the current playlist
 * name. It then enrolls the matching tree's courses through the course view model's enroll command
 * and refreshes their parent nodes. Trees with other names are marked unenrolled. In self-service
 * mode nothing changes, and a warning message event is published instead. Errors during execution
 * are logged.
 */
namespace BriraTix.Course.Commands;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Course.Model;
using Prism.Events;
using Prism.Ioc;

/// <summary>
/// The restore last playlist command.
/// </summary>
public class RestoreLastPlaylistCommand : IRestoreLastPlaylistCommand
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
    /// Variable for Course Checkor UncheckMethods.
    /// </summary>
    private readonly CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;

    /// <summary>
    /// Provides a container interface that supports the resolution of services.
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="RestoreLastPlaylistCommand" /> class.
    /// </summary>
    /// <param name="containerProvider">Provider to resolve the singleton instance when field is not used.</param>
    /// <param name="courseViewModel">Course view model</param>
    public RestoreLastPlaylistCommand(IContainerProvider containerProvider, ICourseViewModel courseViewModel)
    {
        try
        {
            this._courseViewModel = courseViewModel;
            this._containerProvider = containerProvider;
            this._customLogger = this._containerProvider.Resolve<ICustomLogger>();
            // The check/uncheck helper is created per command and is used only to refresh the
            // parents of each restored course.
            this._objCourseCheckorUncheckMethods = new CourseCheckUncheckMethods();
            this._msgFile = this._containerProvider.Resolve<IMessages>();
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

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
            // Self-service mode is on when the configured value equals "yes" in any casing. In
            // that case the restore is refused with a warning message event.
            if (this._containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                var mEvent = this._containerProvider.Resolve<IEventAggregator>().GetEvent<MessageEvent>();
                var message = new Message()
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = this._msgFile.getMessage("NotAuthorizedError"),
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Warning
                        };
                mEvent.Publish(message);
            }
            else
            {
                // The store must be an ObservableCollection<IDbPlaylist>. Otherwise the command
                // ends without touching the view model.
                if (!(this._containerProvider.Resolve<IPlayList>("PlaylistList") is ObservableCollection<IDbPlaylist> playlists))
                {
                    return;
                }

                // Names are compared upper-cased, so a stored "last playlist" or "LAST PLAYLIST"
                // also counts. With no such entry, nothing changes.
                if (!playlists.Where(p => p.Name.ToUpper() == "Last Playlist".ToUpper()).Any())
                {
                    return;
                }

                this._customLogger.Log("QUATETRO tracker -- Restore last playlist.", Category.Info, Priority.High);
                ObservableCollection<object> playlistTrees = this._courseViewModel.PlaylistTrees;
                this._courseViewModel.PlaylistName = "Last Playlist";
                foreach (var tree in playlistTrees)
                {
                    // Entries of the tree collection that are not ITreeItem are skipped and keep
                    // their state.
                    if (tree is not ITreeItem treeItem)
                    {
                        continue;
                    }

                    if (treeItem.ItemName.ToUpper() == "LAST PLAYLIST")
                    {
                        // The flag is set before the loops because the parent update below
                        // receives treeItem.LibraryEnrolled and needs it to be true already.
                        treeItem.LibraryEnrolled = true;
                        foreach (var item in treeItem.MenuCourseItems)
                        {
                            this._courseViewModel.EnrollCourseCommand.Execute(item);
                        }

                        // This second pass runs only after every course has gone through the
                        // enroll command. It hands each course's CourseEnrolled flag, as it stands
                        // then, to the parent check/uncheck update.
                        foreach (var item in treeItem.MenuCourseItems)
                        {
                            this._objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(item, item.CourseEnrolled, treeItem.LibraryEnrolled, this._courseViewModel);
                        }
                    }
                    else
                    {
                        // Each tree item with a different name loses its enrolled flag, so the
                        // restored tree is left as the enrolled one.
                        treeItem.LibraryEnrolled = false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this._customLogger.LogExceptionMessage(ex);
        }
    }
}
