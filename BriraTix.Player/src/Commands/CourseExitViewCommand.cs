/*
 * Shows the exit-course warning as a modal window holding PlayerExitView. Its title comes from the
 * message file, and it is centred on the active window. A one-shot handler on the view model's
 * CloseExitViewEvent closes the window. Any exception while building or showing it is logged along
 * with the generic error text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Alchemy.WebView.Models;
using Prism.Ioc;

namespace BriraTix.Player.Commands
{
    public class CourseExitViewCommand : ICourseExitViewCommand
    {
        private readonly IPlayerViewModel _viewModel;
        private readonly IMessages _msgFile;
        private readonly ICustomLogger _customLogger;
        private string _genericErrorMessage;

        /// <summary>
        /// Loaded on first use and then cached. If getMessage returns null, the ?? runs the lookup
        /// again on the next access.
        /// </summary>
        private string GenericErrorMessage => _genericErrorMessage ??
                                              (_genericErrorMessage = _msgFile.getMessage("GenericErrorText"));



        public bool CanExecute(object param)
        {
            return true;
        }

        public CourseExitViewCommand(IContainerProvider containerProvider, IPlayerViewModel vm)
        {
            _viewModel = vm;
            _msgFile = containerProvider.Resolve<IMessages>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                var window = new Window
                {
                    Content = new PlayerExitView(_viewModel),
                    Name = "ExitPlayerWindow",
                    Title = _msgFile.getMessage("Warning"),
                    Icon =
                        new BitmapImage(new Uri(
                            "pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/warning-48.png",
                            UriKind.RelativeOrAbsolute)),
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    Owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive),
                   WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                // The handler removes itself before closing, so a later CloseExitViewEvent does
                // not reach this window.
                EventHandler handler = null;
                handler = delegate
                {
                    _viewModel.CloseExitViewEvent -= handler;
                    if (window != null) window.Close();
                };
                _viewModel.CloseExitViewEvent += handler;
                // ShowDialog blocks, so Execute returns only after the exit view has closed.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }
    }
}
