/*
 * Opens the save-playlist dialog for a course unless a configuration setting blocks it. Execute
 * first reads the self-service setting, then checks the container's shared "CoursesEnrolledList"
 * collection, and only then writes the course's playlist name into the save-playlist view model.
 * Next it prepares a child window, swaps the region's content for the save-playlist view and pops
 * the window up. That order matters because the view model holds its name before the view is
 * resolved, and the region holds its view before the popup is shown.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows.Input;

namespace BriraTix.Course.Commands
{
    public class SavePlaylistViewCommand : ISavePlaylistViewCommand
    {
        #region Constructor
        /// <summary>
        /// Dependencies are resolved once here and reused by every Execute call; a resolution
        /// failure is reported in an error message box.
        /// </summary>
        public SavePlaylistViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rm;
                _msgFile = _containerProvider.Resolve<IMessages>();
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }
        }
        #endregion

        #region Properties
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private string _enrollCoursesInformation;
        private string EnrollCoursesInformation
        {
            get
            {
                // The message is looked up on the first read and cached in the field, so later
                // warnings reuse it unless the lookup returned null.
                return _enrollCoursesInformation ?? (_enrollCoursesInformation = _msgFile.getMessage("EnrollCoursesBeforeSavingPlaylist"));
            }
        }
        #endregion

        #region ICommand Members
        /// <summary>
        /// This always returns true and CanExecuteChanged is never raised, so bound controls stay
        /// enabled and never re-query.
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
                // The value "yes", in any casing, blocks saving. The warning is published through the
                // event aggregator, and the method returns before the parameter is read.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode")
                    .Equals("yes", StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageEvent messageEvent = _containerProvider.Resolve<IEventAggregator>().GetEvent<MessageEvent>();
                    BriraTix.Core.Model.Message messageError = new Core.Model.Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = _msgFile.getMessage("NotAuthorizedError"),
                        MessageBoxButton = System.Windows.MessageBoxButton.OK,
                        MessageBoxImage = System.Windows.MessageBoxImage.Warning
                    };
                    messageEvent.Publish(messageError);

                    return;
                }

                // A parameter of another type throws InvalidCastException here, which the catch
                // below only logs.
                ICourseViewModel selectedCourse = (ICourseViewModel)param;

                // The collection is fetched by its registration name, so every caller resolving
                // that name shares its contents; an empty list shows a warning and opens no
                // window.
                var courseList = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
                var empty = !courseList.Any();

                if (empty)
                {
                    WPFMessageBox.Show(EnrollCoursesInformation, "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
                else
                {
                    // A null parameter passes the cast but throws here, only on the non-empty
                    // path.
                    _containerProvider.Resolve<ISavePlaylistViewModel>().SavePlaylistName = selectedCourse.PlaylistName;

                    var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                    // The child window is set up before the region content changes, and shown only
                    // after the new view is added.
                    showChildWindow.InitializeChildWindow(_containerProvider, 150, 440, true, System.Windows.WindowStyle.SingleBorderWindow);

                    var region = _regionManager.Regions["CPRegionName"];
                    var view = _containerProvider.Resolve<SavePlaylistView>();

                    // Only the first existing view is removed, so a region that held one view ends
                    // up holding just the new one.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                    region.Add(view);

                    showChildWindow.PopupChildWindow(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; no message is shown to the user.
                _customLogger.LogExceptionMessage(ex);
            }
        }
        #endregion
    }
}
