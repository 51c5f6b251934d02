/*
 * Opens the copy-playlist dialog for a tree item. If the configured self-service mode is "yes", it
 * instead publishes a not-authorized warning through MessageEvent and stops. Otherwise it clears
 * the messages on the IEditPlaylistViewModel resolved from the container and loads it with the
 * chosen item and its name. It then sets up a child window, puts a fresh CopyPlaylistView into the
 * "CPRegionName" region and shows the window. The view model is filled in before the view is
 * resolved and the window is shown.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Events;
using BriraTix.Core.Model;

namespace BriraTix.Course.Commands
{
    public class CopyPlaylistViewCommand : ICopyPlaylistViewCommand
    {
        private ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public CopyPlaylistViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rm;
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
                _msgFile = _containerProvider.Resolve<IMessages>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }

        }
        /// <summary>
        /// Always true, and this class never raises CanExecuteChanged; the self-service check
        /// happens inside Execute.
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
                var config = _containerProvider.Resolve<IQuatetroConfig>();
                // The value "yes", in any casing, turns on self-service mode. Any other value lets
                // the dialog open.
                var strSelfService = config.getConfigValue("//training_module//selfservice_mode");
                if (string.Equals(strSelfService, "yes", StringComparison.InvariantCultureIgnoreCase))
                {
                    var _eventAggregator = _containerProvider.Resolve<IEventAggregator>();
                    MessageEvent _messageEvent = _eventAggregator.GetEvent<MessageEvent>();
                    // The warning carries the local creation time, an OK button and a warning icon
                    // for whichever subscriber displays it.
                    Message msg = new Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = _msgFile.getMessage("NotAuthorizedError"),
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Warning
                    };
                    _messageEvent.Publish(msg);
                    return;
                }
                // This type check comes after the self-service check, so the warning appears even
                // when the parameter is not a tree item; without self-service, a non-tree
                // parameter does nothing.
                if (param is not ITreeItem item) { return; }

                // Msgs is cleared so text left from an earlier opening of the dialog is not shown
                // again.
                _containerProvider.Resolve<IEditPlaylistViewModel>().Msgs = "";
                _containerProvider.Resolve<IEditPlaylistViewModel>().SelectedPlaylistTree = item;
                _containerProvider.Resolve<IEditPlaylistViewModel>().SelectedPlaylistName = item.ItemName;

                //Create window for Controls
                var childWindow = _containerProvider.Resolve<IShowChildWindow>();
                // The child window is initialized before the view goes into the region, and it is
                // shown only after the region is filled.
                childWindow.InitializeChildWindow(this._containerProvider, 150, 440, true, WindowStyle.SingleBorderWindow, null, null);

                //Create User Controls and hook to Regions
                var region = _regionManager.Regions["CPRegionName"];
                var newView = _containerProvider.Resolve<CopyPlaylistView>();
                // The first existing view is removed before the new one is added, so reopening the
                // dialog replaces the earlier copy view instead of stacking it.
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
                region.Add(newView);
                childWindow.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the dialog may then remain unopened or partly set
                // up.
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
