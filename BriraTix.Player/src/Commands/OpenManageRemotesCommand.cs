/*
 * Opens a modal Manage Remotes window while the course is held. Execute uses RemoteUnansweredBusy
 * to block a second open. It returns early when there are no unanswered users, the COM port is
 * closed or there is no connection. Otherwise it disposes timers, pauses the serial question
 * period and shows the dialog. Closing the window, by the user or through CloseManageRemotesEvent,
 * runs win_Closed, which clears the busy flag, runs the view model's after-close step and unpauses
 * the course. If an exception occurs after pausing, win_Closed is called directly to resume.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Prism.Ioc;

namespace BriraTix.Player.Commands
{
    public class OpenManageRemotesCommand : IOpenManageRemotesCommand
    {
        #region declarations

        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly ISerialClass _quatetroSerial;
        private readonly IContainerProvider _containerProvider;
        private readonly IPlayerViewModel _viewModel;

        /// <summary>
        /// Stays null until first needed; GenericErrorMessage then caches the looked-up text.
        /// </summary>
        private string _genericErrorMessage;

        #endregion

        public OpenManageRemotesCommand(IContainerProvider containerProvider, IPlayerViewModel vm)
        {
            _viewModel = vm;
            _containerProvider = containerProvider;
            _quatetroSerial = containerProvider.Resolve<ISerialClass>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            _msgFile = _containerProvider.Resolve<IMessages>();
        }

        #region fields

        private string GenericErrorMessage => _genericErrorMessage ?? (_genericErrorMessage = _msgFile.getMessage("GenericErrorText"));

        #endregion

        #region Command

        public bool CanExecute(object param) => true;

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            // The flag stays set while the dialog is open, so a repeat click only logs and
            // returns.
            if (_viewModel.RemoteUnansweredBusy)
            {
                _customLogger.Log("QUATETRO tracker -- Manage users view already opened.", Category.Debug, Priority.Medium);
                return;
            }
            _customLogger.Log("QUATETRO tracker -- Open manage users view.", Category.Debug, Priority.Medium);
            _viewModel.RemoteUnansweredBusy = true;
            var paused = false;

            try
            {
                if (_viewModel.UnansweredUserList.Count == 0 || !_quatetroSerial.IsCOMPortOpen || !_containerProvider.Resolve<IConnectionModel>().IsConnected) //no unanswered users board or port closed
                {
                    // The flag is cleared before returning; otherwise every later click would be
                    // treated as a repeat and ignored.
                    _viewModel.RemoteUnansweredBusy = false;
                    return;
                }

                // Shows a wait cursor while setup runs; it is cleared before the dialog shows and
                // again in finally.
                Mouse.OverrideCursor = Cursors.Wait;

                DisposeOtherTimers();
                _viewModel.DisposePlayerAnsweringTimer();
                // Set once the timers are gone, so the catch knows playback must be resumed.
                paused = true;

                if (_quatetroSerial.IsCOMPortOpen)
                {
                    _quatetroSerial.PauseQuestionAnswerPeriod();
                }

                // ShowDialog blocks, so this call returns only after the window has closed and
                // win_Closed has run.
                CreateAndOpenWindow();
            }
            catch (Exception ex)
            {
                _viewModel.RemoteUnansweredBusy = false;
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
                // The dialog did not close normally, so its close handler resumes what was paused.
                if (paused) win_Closed(this, EventArgs.Empty);
            }
            finally
            {
                // Runs on every path, including the early return, so the wait cursor never sticks.
                Mouse.OverrideCursor = null;
            }
        }

        private void CreateAndOpenWindow()
        {
            //create window and set its content as the ManageRemotes control
            var window = new Window { Content = new ManageRemotes(_containerProvider.Resolve<IManageRemotesViewModel>()) };
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.Title = _msgFile.getMessage("ManageRemotes");
            window.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/top-bar_admin-icon-48.png", UriKind.RelativeOrAbsolute));
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is the single active window, or null if none is active; SingleOrDefault
            // throws if more than one window is active.
            window.Owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive);
            window.Name = "ManageRemotes";
            // Cleared here because ShowDialog blocks and the finally in Execute runs only after
            // the window closes.
            Mouse.OverrideCursor = null;
            window.Closed += win_Closed;
            EventHandler handler = null;  // use a lambda function to define the handler. This will give access to the window and so the handler will be able to close it.
            // The lambda captures this window so the view model's close event can close it, then
            // removes itself so it does not fire again.
            handler = (a, e) =>
            {
                // unsubscribe otherwise the handler will be called from this instance of OpenManageRemotesCommand class 
                _containerProvider.Resolve<IManageRemotesViewModel>().CloseManageRemotesEvent -= handler;
                window.Close();
            };
            _containerProvider.Resolve<IManageRemotesViewModel>().CloseManageRemotesEvent += handler;
            window.ShowDialog();
        }

        /// <summary>
        /// Handles every close of the dialog, and is also called directly from Execute's catch
        /// after a failure.
        /// </summary>
        private void win_Closed(object sender, EventArgs e)
        {
            try
            {
                _customLogger.Log("QUATETRO tracker -- Closing manage users view.", Category.Debug, Priority.Medium);

                _containerProvider.Resolve<IAppState>().CanPopUpConnectivtyChange = true;//able to change for popup again.
                _containerProvider.Resolve<IManageRemotesViewModel>().RunThisAfterClosingWindow();
                _viewModel.RemoteUnansweredBusy = false;

                // Resumes the course held while the dialog was open.
                _containerProvider.Resolve<IWebViewControlService>().UnPauseCourse();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        /// <summary>
        /// Failures in Dispose are only logged, so opening the window still goes ahead.
        /// </summary>
        private void DisposeOtherTimers()
        {
            try
            {
                if (_viewModel.RemoteUnansweredTimer != null)
                {
                    _viewModel.RemoteUnansweredTimer.Dispose();
                }
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        #endregion
    }
}
