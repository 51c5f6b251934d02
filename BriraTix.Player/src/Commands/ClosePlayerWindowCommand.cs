/*
 * Closes the player window and returns the app to its main window. It shows a wait cursor and
 * uploads event logs first. In clicker mode with a live connection, it powers off every remote and
 * disposes the answering timer. It then closes the player view, clears the CourseTaken flag on
 * every menu course, and in self-service mode moves the course list to its last course. Any
 * exception resets the cursor and is logged.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Prism.Ioc;

namespace BriraTix.Player.Commands
{
    public class ClosePlayerWindowCommand : IClosePlayerWindowCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IPlayerViewModel _viewModel;
        private readonly ICustomLogger _customLogger;
        private readonly IUploadEventLogs _uploadEventLogs;
        private readonly IQuatetroConfig _sisConfig;

        public bool CanExecute(object param)
        {
            return true;
        }


        public ClosePlayerWindowCommand(IContainerProvider containerProvider, IPlayerViewModel vm, IUploadEventLogs uploadEventLogs)
        {
            _viewModel = vm;
            _containerProvider = containerProvider;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _uploadEventLogs = uploadEventLogs;
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {

                Mouse.OverrideCursor = Cursors.Wait;
                _uploadEventLogs.Upload();
                // Stop answering timer and clickers if connected, scenario is the user brings the remotes to the clicker mode from not in a course.
                if (_containerProvider.Resolve<IAppState>().PlayMode.ToUpper() == "CLICKER")
                {
                    var validConn = _containerProvider.Resolve<IConnectionModel>();
                    var clickerFeatures = _containerProvider.Resolve<ISerialClass>();

                    if (validConn.IsConnected)
                    {
                        clickerFeatures.PowerOffAllRemotes();
                        // Blocks the calling thread for four seconds between powering off the
                        // remotes and disposing the answering timer.
                        Thread.Sleep(4000);

                        _viewModel.DisposePlayerAnsweringTimer();
                    }
                }



                // The flag is set before ClosePlayerView, so it already reads true while the view
                // closes.
                _viewModel.ClosingWindowInApp = true;
                _viewModel.ClosePlayerView(true);




                _customLogger.Log("QUATETRO tracker -- Closing player window. Remove all users and courses.", Category.Info,
                    Priority.None);
                var menuCourseList =
                    _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IMenuCourseItem>>("MenuCourseList");
                if (menuCourseList != null)
                {
                    // ToList copies the collection so List.ForEach can be used. Every item gets
                    // CourseTaken reset to false.
                    menuCourseList.ToList().ForEach(p => p.CourseTaken = false);
                }
                Mouse.OverrideCursor = null;
                // The config value is compared case-insensitively, so "yes" and "YES" both select
                // self-service mode.
                if (_sisConfig.getConfigValue("//training_module//selfservice_mode").Equals("yes",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    var _myCoursesViewModel = _containerProvider.Resolve<IMyCoursesViewModel>();
                    _myCoursesViewModel.LastCourse();
                }
                Application.Current.MainWindow.Activate();
            }


            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                _customLogger.LogException(ex);
            }
        }
    }
}
