/*
 * Resumes playback from the pause view. It shows the web view, hides the pause view, stops the
 * activity pause timer and reloads and plays the course through the player view model. Any
 * exception is logged with the generic error text.
 */
using BriraTix.Core.Interface;
using Alchemy.WebView;
using Prism.Ioc;
using System;
using System.Windows;

namespace BriraTix.Player.Commands
{
    public class PlaylistContinueCommand : IPlaylistContinueCommand
    {
        private readonly IPlayerViewModel _viewModel;
        private readonly IMessages _msgFile;
        private readonly ICustomLogger _customLogger;
        public WebViewControl WebViewControl;

        public bool CanExecute(object param)
        {
            return true;
        }

        public PlaylistContinueCommand(IContainerProvider containerProvider, IPlayerViewModel vm)
        {
            _viewModel = vm;
            _msgFile = containerProvider.Resolve<IMessages>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            WebViewControl = containerProvider.Resolve<WebViewControl>("webViewController");
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // When the pause view is already hidden, playback is not paused, so the command
                // does nothing.
                if (_viewModel.ShowPauseView == Visibility.Hidden) return;
                _viewModel.ShowWebView = Visibility.Visible;
                _viewModel.ShowPauseView = Visibility.Hidden;
                _viewModel.StopActivityPauseTimer();
                _viewModel.LoadAndPlayCourse();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, _msgFile.getMessage("GenericErrorText"));
            }
        }
    }
}
