/*
 * Shows course details in a modal window owned by the application's main window. Execute builds a
 * new Window around a CourseInfoView made from the injected view model and the course argument. It
 * then blocks in ShowDialog until the user closes the window. A SourceInitialized handler strips
 * the window icon once the window is being created.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.View;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace BriraTix.Course.Commands
{
    public class ViewCourseInfoCommand : IViewCourseInfoCommand
    {
        #region Constructor
        /// <summary>
        /// The same view model instance is passed to every window this command opens.
        /// </summary>
        public ViewCourseInfoCommand(IContainerProvider containerProvider, ICourseInfoViewModel vm)
        {
            try
            {
                _viewModel = vm;
                _customLogger = containerProvider.Resolve<ICustomLogger>();
                _msgFile = containerProvider.Resolve<IMessages>();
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
        private readonly ICourseInfoViewModel _viewModel;
        private readonly IMessages _msgFile;
        #endregion

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object course)
        {
            try
            {
                // The window title comes from the message file under the key "Message".
                var appName = "Message";
                var window = new Window
                {
                    Content = new CourseInfoView(_viewModel, course),
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Title = _msgFile.getMessage(appName),
                    ResizeMode = ResizeMode.NoResize,
                    Icon = new BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/P7_info-message-48.png", UriKind.RelativeOrAbsolute)),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow,
                    Name = "CourseInfo"
                };
                // The handler must be attached before ShowDialog, which raises SourceInitialized
                // while opening and does not return until the window closes.
                window.SourceInitialized += new EventHandler(win_SourceInitialized);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors while building or showing the window are logged only.
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// The sender is cast with "as", so a sender that is not a Window arrives at WindowHelper
        /// as null.
        /// </summary>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            WindowHelper.RemoveIcon(sender as Window);
        }
        #endregion
    }
}
