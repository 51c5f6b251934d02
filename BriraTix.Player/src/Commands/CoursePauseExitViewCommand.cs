/*
 * Shows the pause-exit warning as a modal PlayerPauseExitView window, centred on the active
 * window, with a fixed "Warning" title and icon. It listens to the same CloseExitViewEvent as the
 * exit-course view, so raising that event closes this window as well. Unlike the exit-course
 * command it has no try/catch, so exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using BriraTix.Core.Interface;
using BriraTix.Player.View;

namespace BriraTix.Player.Commands
{
    public class CoursePauseExitViewCommand : ICoursePauseExitViewCommand
    {
        private readonly IPlayerViewModel _viewModel;

        public bool CanExecute(object param)
        {
            return true;
        }

        public CoursePauseExitViewCommand(IPlayerViewModel vm)
        {
            _viewModel = vm;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            var win = new Window
            {
                Content = new PlayerPauseExitView(_viewModel),
                Name = "ExitPlayerWindow",
                Title = "Warning",
                Icon =
                    new BitmapImage(
                        new Uri(
                            @"pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/P7_warning-message-48.png",
                            UriKind.RelativeOrAbsolute)),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // One-shot handler: it unsubscribes before closing the window, so later events do not
            // reach it.
            EventHandler handler = null;
            handler = delegate
            {
                _viewModel.CloseExitViewEvent -= handler;
                if (win != null) win.Close();
            };
            _viewModel.CloseExitViewEvent += handler;
            win.ShowDialog();
        }
    }
}
