/*
 * Starts the WPF player application: it registers handlers for unhandled exceptions on the UI
 * dispatcher and the app domain, and OnStartup then checks for a required XML file, guards against
 * a second running instance and prepares the SQLite database before calling the base startup. A
 * missing XML file or an existing instance leads to Shutdown instead. When another instance is
 * found, its main window is restored and brought to the front. Errors during these steps are
 * logged through _customLogger or shown in a message box, and a startup exception ends the
 * application.
 */
using Alchemy.Player.Domain;
using BriraTix.Shell.Model;
using BriraTix.Shell.ViewModel;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Alchemy.Player.Infrastructure.Dapper;

namespace BriraTix.Shell
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PlayerApplication
    {
        readonly WPFMessageBoxShowCore _msgBox = new WPFMessageBoxShowCore();
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        /// <summary>
        /// Win32 ShowWindow command that restores a minimized or maximized window to its normal
        /// size; it is the one used when activating the other instance.
        /// </summary>
        private const int SW_RESTORE = 9;
        [DllImport("User32")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public App()
        {
            Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
            // Catches exceptions from threads other than the UI dispatcher, which the dispatcher
            // handler does not see.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                // Logging and shutdown run only when the message box returns OK.
                if (_msgBox.ShowCore(null, null, exception.Message, "Uncaught Thread Exception", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None) == MessageBoxResult.OK)
                {
                    _customLogger.LogException(exception);
                    Application.Current.Shutdown();
                }
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;

                // The file check runs first, so nothing else starts without the XML file.
                if (!CheckIfAllRequiredFilesExists())
                {
                    Application.Current.Shutdown();
                    return; // Prevent further execution
                }

                // When another instance is running, database preparation and base startup are both
                // skipped.
                if (!IsAppAlreadyRunning())
                {                    
                    // The database must exist and be current before the base startup runs.
                    EnsureDatabaseReady();

                    base.OnStartup(e);
                }
            }
            catch (Exception ex)
            {
                _msgBox.ShowCore(null, null, ex.Message, "StartupError", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                Application.Current.Shutdown();
            }
        }

        private void EnsureDatabaseReady()
        {
            var provider = new SqliteConnectionProvider(new DynamicDatabaseConnection().ConnectionString);
            var updater = new UpdateSQLiteDatabase(provider, _customLogger);
            // Creation runs before the update, so the updater always works on an existing
            // database.
            new CreateSQLiteDatabase(_customLogger, provider).CreateDatabaseIfNotExist();
            updater.UpdateIfNeeded();
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                _customLogger.LogException(e.Exception);
            }
            catch (Exception ex)
            {
                // If logging itself fails, the logging error and the original exception are shown
                // together.
                _msgBox.ShowCore(null, null, $"{ex.Message} Underlying Exception:\n {e.Exception}", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
            }
            // Marking the exception handled keeps the application running after a UI-thread
            // exception.
            e.Handled = true;
        }

        private bool IsAppAlreadyRunning()
        {
            try
            {
                Process current = Process.GetCurrentProcess();
                // Any other process with the same name counts as a running instance; the current
                // one is excluded by its Id.
                if (Process.GetProcessesByName(current.ProcessName).Any(p => p.Id != current.Id))
                {
                    // Shut down the current application
                    Application.Current.Shutdown();
                    // The process list is queried again and the first other match is used;
                    // MainWindowHandle is zero when that process has no main window, so activation
                    // is then skipped.
                    IntPtr hWnd = Process.GetProcessesByName(current.ProcessName).First(p => p.Id != current.Id).MainWindowHandle;
                    if (IntPtr.Zero != hWnd)
                    {
                        ShowWindow(hWnd, SW_RESTORE);
                        SetForegroundWindow(hWnd);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // On failure the method falls through to false, so startup continues as if no
                // other instance existed.
                _customLogger.LogException(ex);
                _msgBox.ShowCore(null, null, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
            }
            return false;
        }

        private bool CheckIfAllRequiredFilesExists()
        {
            GetRegistry _registry = new GetRegistry(_customLogger);
            GetQuatetroSpecific _quatetroSpecific = new GetQuatetroSpecific(_customLogger);
            // The file is looked up in the data folder given by the registry value.
            string playerPath = _registry.DataLocation + "\\quatetro_specific.xml";
            if (File.Exists(playerPath))
            {
                _quatetroSpecific.LoadQuatetroSpecific(playerPath);
            }
            else
            {
                _customLogger.Log("Player will need to quit. \r\n Could not find the file " + playerPath, Category.Exception, Priority.Medium);
                // False is returned only when the box returns OK; any other result falls through
                // and startup continues.
                if (_msgBox.ShowCore(null, null, "Player will need to quit. \r\n Could not find the file " + playerPath, "Critical error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None) == MessageBoxResult.OK)
                {
                    return false;
                }
            }

            if (!File.Exists(_registry.DataLocation + "\\RF_CODES.txt"))
            {
                // Creates an empty file and disposes the returned stream at once so the file
                // handle is released.
                File.Create(_registry.DataLocation + "\\RF_CODES.txt").Dispose();
            }
            return true;
        }
    }
}
