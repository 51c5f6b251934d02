/*
 * Closes the player view after an edit-playlist or kiosk course run and stops the activity pause
 * timer. In self-service mode it uploads event logs, clears CourseTaken on every menu course and
 * moves to the last course. Otherwise it clears NextCourse on the enrolled course that matches the
 * current playlist entry. It ends by reactivating the main window, and any exception is logged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Player.Commands
{
    public class ClosePlayerWindowEditPlaylistCommand : IClosePlayerWindowEditPlaylistCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IPlayerViewModel _viewModel;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IUploadEventLogs _uploadEventLogs;

        public bool CanExecute(object param)
        {
            return true;
        }

        public ClosePlayerWindowEditPlaylistCommand(IContainerProvider containerProvider, IPlayerViewModel vm, IUploadEventLogs uploadEventLogs, IQuatetroConfig quatetroConfig, ICustomLogger customLogger)
        {
            _viewModel = vm;
            _customLogger = customLogger;
            _containerProvider = containerProvider;
            _sisConfig = quatetroConfig;
            _uploadEventLogs = uploadEventLogs;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // Set before ClosePlayerView so the view model already sees the flag while
                // closing.
                _viewModel.ClosingWindowInApp = true;
   
                _viewModel.ClosePlayerView(false);

                _viewModel.StopActivityPauseTimer();
                _customLogger.Log("QUATETRO tracker -- Closing player window. Edit playlist or Kiosk course done.", Category.Info, Priority.None);
                // The cursor is reset here, ahead of the mode branches, because the catch block
                // below does not reset it.
                Mouse.OverrideCursor = null;

                if (_sisConfig.getConfigValue("//training_module//selfservice_mode").Equals("yes",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    _uploadEventLogs.Upload();
                    var menuCourseList = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IMenuCourseItem>>("MenuCourseList");
                    if (menuCourseList != null)
                    {
                        menuCourseList.ToList().ForEach(p => p.CourseTaken = false);
                    }
                    var _myCoursesViewModel = _containerProvider.Resolve<IMyCoursesViewModel>();
                    _myCoursesViewModel.LastCourse();
                }
                else
                {
                    // Looks up the playlist entry at CoursePlaylistIndex and matches its
                    // CourseCode against CourseId. If no enrolled course matches, First throws;
                    // the catch logs it and the main window is not reactivated.
                    _viewModel.EnrolledCourses.First(p => p.CourseId == _viewModel.CoursePlaylistList[_viewModel.CoursePlaylistIndex].CourseCode).NextCourse = false;
                }
                Application.Current.MainWindow.Activate();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
