namespace BriraTix.Course.Commands;

using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Course.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

/// <summary>
/// The rename playlist view command.
/// </summary>
public class RenamePlaylistViewCommand : IRenamePlaylistViewCommand
{
    /// <summary>
    /// The custom logger.
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Represents the message file.
    /// </summary>
    private readonly IMessages _msgFile;

    /// <summary>
    /// The region manager.
    /// </summary>
    private readonly IRegionManager _regionManager;

    /// <summary>
    /// Provides a container interface that supports the resolution of services.
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    /// <summary>
    /// The reserved playlist rename information.
    /// </summary>
    private string _renamedPlayListInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="RenamePlaylistViewCommand" /> class.
    /// </summary>
    /// <param name="containerProvider">Provider to resolve the singleton instance when field is not used.</param>
    /// <param name="rm">Region Manager.</param>
    public RenamePlaylistViewCommand(IContainerProvider containerProvider, IRegionManager rm)
    {
        try
        {
            this._containerProvider = containerProvider;
            this._regionManager = rm;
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
    /// Gets the renamed playlist name information
    /// </summary>
    private string RenamedPlayListInformation => this._renamedPlayListInformation ?? (this._renamedPlayListInformation = this._msgFile.getMessage("ReservedPlaylistRenameError"));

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
            // In self-service mode the rename is refused with a warning message event. The value
            // "yes", in any casing, enables the mode.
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
                // A parameter of another type throws and is logged, while a null one returns
                // silently.
                var playlistTree = (ITreeItem)param;
                if (playlistTree == null)
                {
                    return;
                }

                var editPlaylistVm = this._containerProvider.Resolve<IEditPlaylistViewModel>();
                // Clears any message left from an earlier dialog. The node is handed over before
                // the reserved-name check, so it is set even when the rename is refused.
                editPlaylistVm.Msgs = string.Empty;
                editPlaylistVm.SelectedPlaylistTree = playlistTree;

                // The reserved playlist cannot be renamed, matched case-insensitively. An
                // informational message is shown instead of the dialog.
                if (playlistTree.ItemName.ToUpper() == "LAST PLAYLIST")
                {
                    this._customLogger.LogMessageBox(this.RenamedPlayListInformation, Category.Info, Priority.High);
                }
                else
                {
                    // This becomes the old name that the rename command compares against and
                    // renames from.
                    editPlaylistVm.SelectedPlaylistName = playlistTree.ItemName;
                    var showChildWindow = this._containerProvider.Resolve<IShowChildWindow>();
                    showChildWindow.InitializeChildWindow(this._containerProvider, 150, 440, true, WindowStyle.SingleBorderWindow, null, null);
                    // Display the Rename Playlist View.
                    var region = this._regionManager.Regions["CPRegionName"];
                    var renameView = this._containerProvider.Resolve<RenamePlaylistView>();
                    // The first existing view is removed before the rename view is added.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }

                    region.Add(renameView);
                    // The window is shown only after the view has been placed in the region.
                    showChildWindow.PopupChildWindow(false);
                }
            }
        }
        catch (Exception ex)
        {
            this._customLogger.LogExceptionMessage(ex);
        }
    }
}
