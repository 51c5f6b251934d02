/*
 * Backs the main window: it takes its view model from the container, stays topmost until its
 * content first renders and then activates every open window. On closing, if a connection is up,
 * it powers off all remotes, waits three seconds and calls RF_BS_Close, logging any failure. Each
 * size change saves whether the window is maximized to the Fullscreen setting, which the
 * application reads at the next start.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using BriraTix.Core.Interface;
using BriraTix.Shell.Model;
using Prism.Ioc;
using SizeChangedEventArgs = System.Windows.SizeChangedEventArgs;

namespace BriraTix.Shell.Views
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell : Window
    {
        private readonly ICustomLogger _customLogger;

        public Shell()
        {
            InitializeComponent();
            _customLogger = ContainerLocator.Container.Resolve<ICustomLogger>();

            DataContext = ContainerLocator.Container.Resolve<IShellViewModel>();
            Topmost = true;
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();
                var messages = ContainerLocator.Container.Resolve<IMessages>();
                var connectionModel = ContainerLocator.Container.Resolve<IConnectionModel>();
                var serialObject = ContainerLocator.Container.Resolve<ISerialClass>();
                if (connectionModel.IsConnected)
                {
                    serialObject.PowerOffAllRemotes();
                    Thread.Sleep(3000);
                    connectionModel.SerialObject.RF_BS_Close();
                }

            }
            catch (Exception err)
            {
                // Errors are only logged and Cancel is never set, so the window still closes.
                _customLogger.LogException(err);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Saved on each size change, so the last state is what persists.
            Properties.Settings.Default.Fullscreen = WindowState == WindowState.Maximized;
            Properties.Settings.Default.Save();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Topmost = false;
            foreach (Window w in System.Windows.Application.Current.Windows)
            {
                w.Activate();
            }
        }
    }
}
