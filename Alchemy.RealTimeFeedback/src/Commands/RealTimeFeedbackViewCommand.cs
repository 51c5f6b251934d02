/*
 * Opens a facilitator feedback window as a WPF command. Execute builds a 900x600 window owned by
 * the main window, hosting a RealTimeContainerView built with the Prism container, and shows a
 * wait cursor while it does so. A view model resolved by name can close the window through its
 * CloseRealTimeFeedbackViewEvent. The handler is removed when that event fires or when the window
 * closes. The window is shown topmost, and win_Loaded clears that flag.
 */
using Alchemy.RealTimeFeedback.View;
using BriraTix.Core;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Alchemy.RealTimeFeedback.Commands
{
    public class RealTimeFeedbackViewCommand : IRealTimeFeedbackViewCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;

        #region IOCNInstances
        private readonly IContainerProvider _containerProvider;
        #endregion

        private string _playerSelectFacilitatorMessage;

        public RealTimeFeedbackViewCommand(IContainerProvider containerProvider,
            ICustomLogger customLogger,
            IMessages messages)
        {
            _containerProvider = containerProvider;
            _customLogger = customLogger;
            _msgFile = messages;
        }

        /// <summary>
        /// Fetches the message text on first read and caches it; if getMessage returns null, the
        /// lookup repeats on every read.
        /// </summary>
        public string PlayerSelectFacilitatorMessage => _playerSelectFacilitatorMessage ?? (_playerSelectFacilitatorMessage = _msgFile.getMessage("PlayerSelectFacilitatorMessage"));

        public bool CanExecute(object user)
        {
            // Always enabled, and this class never raises CanExecuteChanged.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // A window opens only when the application already has more than one window; otherwise
            // Execute just resets the cursor.
            if (Application.Current.Windows.Count > 1)
            {
                Window win = new Window
                {
                    Content = new RealTimeContainerView(_containerProvider),
                    WindowStyle = WindowStyle.SingleBorderWindow,
                    WindowState = WindowState.Normal,
                    Owner = Application.Current.MainWindow,
                    Name = "RealTimeFeedbackView",
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Left = 0,
                    Top = 0,
                    Height = 600,
                    Width = 900

                };

                win.Closing += win_Closing;
                win.Closed += win_Closed;
                win.Loaded += win_Loaded;

                var viewModel = _containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");

                EventHandler handler = null;
                // The handler is declared as null first so the lambda can refer to itself and
                // unsubscribe the first time it runs.
                handler = (e, p) =>
                {
                    viewModel.CloseRealTimeFeedbackViewEvent -= handler;
                    win.Close();
                };

                viewModel.CloseRealTimeFeedbackViewEvent += handler;
                // Detaches on every other close path too, so a later event from the shared view
                // model does not call Close on a closed window.
                win.Closed += (s, a) => viewModel.CloseRealTimeFeedbackViewEvent -= handler;

                try
                {

                    win.Title = _msgFile.getMessage("FacilitatorView");
                    // Topmost makes sure the new window appears above the others when shown;
                    // win_Loaded turns it off again.
                    win.Topmost = true;

                    win.Show();
                    win.Activate();

                    Mouse.OverrideCursor = null;
                }
                catch (Exception ex)
                {
                    Mouse.OverrideCursor = null;
                    _customLogger.LogException(ex);
                }
            }

            // Resets the cursor on every path, including when no window was opened.
            Mouse.OverrideCursor = null;
        }

        private void win_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Once loaded, the window drops Topmost so others can cover it, and Activate keeps focus
        /// on it.
        /// </summary>
        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Window win)
            {
                win.Topmost = false;
                win.Activate();
            }
        }

        private void win_Closing(object sender, CancelEventArgs e)
        {
        }
    }
}
