/*
 * Starts the Prism application. RegisterTypes fills the Unity container with settings, services,
 * repositories, update workers and the home view, and ConfigureModuleCatalog adds the modules
 * listed in the application config. OnInitialized refuses to start while the Blackbox updater
 * process is running, wires event-aggregator subscriptions and navigates to the home view. It then
 * picks a kiosk or normal window layout from an XML file and the saved Fullscreen setting, starts
 * the SignalR background service and shows the window. Closing the window may launch the updater
 * once an UpdateAvailableEvent has reported true, and then shuts the application down; a corrupt
 * user config is deleted and the player restarted before any setting is read.
 */
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.EvviVan;
using BriraTix.EvviVan.Services;
using BriraTix.Core.Commands;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Core.Service;
using BriraTix.Main;
using BriraTix.Main.Commands;
using BriraTix.Main.View;
using BriraTix.Main.ViewModel;
using BriraTix.Shell.Model;
using BriraTix.Shell.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using Unity;
using System.Windows;
using BriraTix.Core.Events;
using Prism.Events;
using System.Windows.Controls;

namespace BriraTix.Shell
{
    /// <summary>
    /// Overrides the Prism startup hooks; the container state built in RegisterTypes is read back
    /// later in OnInitialized and MainWindow_Closed through Container.Resolve.
    /// </summary>
    public class PlayerApplication : PrismApplication
    {
        #region fields
        /// <summary>
        /// Created with the application, before the container is filled, so RegisterTypes can
        /// register this same instance and OnInitialized can log without resolving anything.
        /// </summary>
        protected readonly CustomLogger _customLogger = new CustomLogger();
        #endregion

        #region overrides

        /// <summary>
        /// Unity builds the window, and its constructor resolves ICustomLogger and IShellViewModel,
        /// so both must already be registered, which RegisterTypes does.
        /// </summary>
        protected override Window CreateShell()
        {
            return Container.Resolve<Views.Shell>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // This must run before any setting is read, such as those below, because a corrupt user
            // config throws on first access.
            CheckUserConfig();

            // DataPath is the running assembly's folder followed by ..\data\, so for an assembly
            // in X\bin it becomes X\bin\..\data\, which is X\data\.
            var settings = new Settings
            {
                AppendToLogFile = Shell.Properties.Settings.Default.AppendToLogfile,
                DataPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\data\",
                LogCategory = Shell.Properties.Settings.Default.LogCategory,
                ThreadOption = Shell.Properties.Settings.Default.ThreadOption,
            };

            // Registered as an instance, so every resolve of ISettings returns this one object
            // holding the values read above.
            containerRegistry.RegisterInstance((ISettings)settings);

            // The event aggregator is resolved while registration is still under way;
            // SubscribeToPrismEvent is published with PublisherThread here and again in
            // OnInitialized.
            var evenAggregator = Container.Resolve<IEventAggregator>();
            evenAggregator.GetEvent<SubscribeToPrismEvent>().Publish(ThreadOption.PublisherThread);

            // Singletons give one shared localization service and converter for the whole run,
            // whereas the plain Register calls give a new object on each resolve.
            containerRegistry.RegisterSingleton<ILocalizationService, LocalizationService>();
            containerRegistry.RegisterSingleton<GlobalizationConverter>();

            containerRegistry.Register<IShowChildWindow, ShowChildWindow>();

            // Only the first attribute of each kind is used; the executing assembly must carry
            // AssemblyCopyright and AssemblyCompany attributes, otherwise indexing the empty array
            // throws during startup.
            var copyrightAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            containerRegistry.RegisterInstance(((AssemblyCopyrightAttribute)copyrightAttributes[0]).Copyright, "Copyright");

            var companyAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            containerRegistry.RegisterInstance(((AssemblyCompanyAttribute)companyAttributes[0]).Company, "CompanyName");

            containerRegistry.RegisterInstance((IAppState)new AppState());
            containerRegistry.RegisterInstance((ICustomLogger)_customLogger);
            containerRegistry.Register<IShellViewModel, ShellViewModel>();
            containerRegistry.Register<IUserSettings, UserSettings>();
            containerRegistry.Register<IWPFMessageBoxShowCore, WPFMessageBoxShowCore>();

            // Register other required interfaces
            containerRegistry.Register<IDatabaseConnectionProvider>(() =>
            {
                // The factory runs on each resolve, so every IDatabaseConnectionProvider gets a
                // fresh DynamicDatabaseConnection and reads its connection string again.
                var productionConnection = new DynamicDatabaseConnection();
                return new SqliteConnectionProvider(productionConnection.ConnectionString);
            });

            containerRegistry.Register<IDapperWrapper, DapperWrapper>();

            // The feature flag is read once, here; the implementation chosen holds for the whole
            // run, so a changed flag only takes effect after a restart.
            if (!FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
            {
                containerRegistry.Register<IDataEncryptionService, DisabledDataEncryptionService>();
            }
            else
            {
                containerRegistry.Register<IDataEncryptionService, DataEncryptionService>();
            }

            containerRegistry.Register<ICourseRepository, CourseRepository>();
            containerRegistry.Register<ITestRepository, TestRepository>();
            containerRegistry.Register<IQuestionRepository, QuestionRepository>();
            containerRegistry.Register<IAnswerRepository, AnswerRepository>();
            // The factory resolves the logger when the analytics service is requested and so hands
            // it the same logger instance registered above.
            containerRegistry.Register<IGatherAnalyticsService>(() => new GatherAnalyticsService(Container.Resolve<ICustomLogger>()));
            containerRegistry.Register<IUserGroupRepository, UserGroupRepository>();
            containerRegistry.Register<IFacilitatorRepository, FacilitatorRepository>();

            containerRegistry.Register<ILaunchUpdaterCommand, LaunchUpdaterCommand>();

            // Update
            containerRegistry.Register<IRestService, RestService>();
            containerRegistry.Register<IUpdateMetadataService, UpdateMetadataService>();
            containerRegistry.Register<IDownloadService, DownloadService>();
            containerRegistry.Register<IPlayerVersionService, PlayerVersionService>();
            containerRegistry.Register<IBlackboxVersionService, BlackboxVersionService>();
            containerRegistry.Register<IPlayerUpdateWorker, PlayerUpdateWorker>();
            containerRegistry.Register<IBlackboxUpdateWorker, BlackboxUpdateWorker>();
            // The updater task is one shared object, unlike the version services and workers
            // above, which are created anew on each resolve.
            containerRegistry.RegisterSingleton<IUpdaterTask, UpdaterTask>();

            // SQLite Database
            containerRegistry.Register<ICreateSQLiteDatabase, CreateSQLiteDatabase>();
            containerRegistry.Register<IUpdateSQLiteDatabase, UpdateSQLiteDatabase>();

            // EvviVan
            containerRegistry.RegisterSingleton<ISignalRBackgroundService, SignalRBackgroundService>();

            // Main (020) has no module: its home view is the guided screens' "MainView" step, shown
            // in the main content region once the modules are loaded (OnInitialized); its view model
            // and commands go with it.
            containerRegistry.Register<IMainViewModel, MainViewModel>();
            // Registered as object under the name MainView so region navigation can build it; the
            // Uri passed to RequestNavigate in OnInitialized must use the same name.
            containerRegistry.Register<object, MainView>("MainView");
            containerRegistry.Register<IMediaElementMediaOpenedCommand, MediaElementMediaOpenedCommand>();
            containerRegistry.Register<IMediaElementPlayMediaCommand, MediaElementPlayMediaCommand>();
            containerRegistry.Register<IMediaElementPauseMediaCommand, MediaElementPauseMediaCommand>();
            containerRegistry.Register<IGetManagerTunableForAutomaticDownload, GetManagerTunableForAutomaticDownloadCommand>();

            // Instantiate the class for the Global Registry class
            var registryInstance = new GetRegistry(Container.Resolve<ICustomLogger>());
            // Built now with the logger registered above; OnInitialized resolves it later to read
            // DataLocation.
            containerRegistry.RegisterInstance((IQuatetroRegistry)registryInstance);
        }
        protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            // The base call keeps Prism's default adapters; the added mapping lets a StackPanel
            // host a region through a container-built StackPanelRegionAdapter.
            base.ConfigureRegionAdapterMappings(regionAdapterMappings);
            regionAdapterMappings.RegisterMapping(typeof(StackPanel), Container.Resolve<StackPanelRegionAdapter>());
        }
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // ConfigurationModuleCatalog reads the modules section of the application config file,
            // and each module found is copied into the catalog Prism uses, after the base entries.
            var catalog = new ConfigurationModuleCatalog();
            catalog.Load();

            foreach (var module in catalog.Modules)
            {
                moduleCatalog.AddModule(module);
            }
        }
        protected override void InitializeShell(Window shell)
        {
            base.InitializeShell(shell);
        }
        protected override void OnInitialized()
        {
            // Checked before anything is shown; if the updater process is still found after all
            // checks, the player logs and exits with code 1.
            if (IsBlackboxRunning())
            {
                _customLogger.Log("Blackbox is currently running. Exiting with Error Code 1.", Category.Exception, Priority.Medium);
                Environment.Exit(1);
                return;
            }

            // Makes Prism's shell the application's MainWindow, which the rest of this method
            // sizes, hooks and shows through Application.Current.
            System.Windows.Application.Current.MainWindow = MainWindow;
            var eventAggregator = Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<SubscribeToPrismEvent>().Publish(ThreadOption.PublisherThread);
            // The latest reported value is kept in UpdateAvailable and read when the window
            // closes.
            eventAggregator.GetEvent<UpdateAvailableEvent>().Subscribe(ChangeUpdateAvailable);
            // Each MessageBoxEvent builds a new TitleAndIconDialog from the event's fields and
            // passes the dialog's result to the event's OnCompleteAction.
            eventAggregator.GetEvent<MessageBoxEvent>().Subscribe(x =>
            {
                var messageBox = new Views.TitleAndIconDialog();
                var result = messageBox.ShowModal(
                        x.WindowTitle,
                        x.MessageTitle,
                        x.MessageText,
                        x.MessageBoxIcon,
                        x.WindowIcon,
                        x.ButtonDefs
                );
                x.OnCompleteAction.Invoke(result);
            });

            // On a language change, every view in every region whose DataContext is an
            // ObservableObject refreshes its labels; other views are skipped. The handler runs on
            // the UI thread because ThreadOption.UIThread is passed.
            eventAggregator.GetEvent<LanguageChangedEvent>().Subscribe(
                (cultureInfo) =>
                {
                    foreach (var region in Container.Resolve<IRegionManager>().Regions)
                    {
                        foreach (var view in (region.Views))
                        {
                            if (view is System.Windows.FrameworkElement frameworkElementView)
                            {
                                var observableObject = frameworkElementView.DataContext as ObservableObject;
                                observableObject?.UpdateLabels();
                            }
                        }
                    }
                }
            , ThreadOption.UIThread);

            // The home view is built here, once every module has registered and initialized and
            // after the subscriptions above, since its view model starts the update check. In kiosk
            // mode there is no such region and nothing is built.
            Container.Resolve<IRegionManager>().RequestNavigate("MainContentRegionName", new Uri("MainView", UriKind.Relative));

            // Instanciate the Quatetro.specific Class to get values from
            var registryInstance = Container.Resolve<IQuatetroRegistry>();
            var quatetroSpecificInstance = new GetQuatetroSpecific(_customLogger);
            // For a DataLocation D the file looked for is D\quatetro_specific.xml.
            string quatetroSpecificLocation = $"{registryInstance.DataLocation}\\quatetro_specific.xml";
            string SelfServiceMode = "";

            if (File.Exists(quatetroSpecificLocation))
            {
                quatetroSpecificInstance.LoadQuatetroSpecific(quatetroSpecificLocation);
                // The XPath picks a selfservice_mode node under a training_module node anywhere in
                // the document.
                SelfServiceMode = quatetroSpecificInstance.GetConfigValue("//training_module//selfservice_mode");
            }
            
            // ToLower makes the test case-insensitive, so Yes or YES also selects kiosk mode: no
            // resizing, no border, maximized. A missing file or any other value takes the normal
            // branch.
            if (SelfServiceMode.ToLower() == "yes")
            {
                _customLogger.Log("QUATETRO tracker -- Loading QUATETRO Player in Kiosk Mode", Category.Warn, Priority.Medium, GetType());
                System.Windows.Application.Current.MainWindow.ResizeMode = ResizeMode.NoResize;
                System.Windows.Application.Current.MainWindow.WindowStyle = WindowStyle.None;
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
            else
            {
                _customLogger.Log("QUATETRO tracker -- Loading QUATETRO Player in Normal Mode", Category.Warn, Priority.Medium, GetType());
                // The shell saves Fullscreen on every size change, so the window reopens maximized
                // if it was maximized when last resized.
                if (Shell.Properties.Settings.Default.Fullscreen)
                {
                    System.Windows.Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
                }
                else
                {
                    System.Windows.Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    System.Windows.Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // Height is the full primary screen height plus 15, rounded to an integer: a
                    // reported 1040 gives 1055. A Width of NaN lets WPF size the width to the
                    // content.
                    System.Windows.Application.Current.MainWindow.Height = Convert.ToInt32(SystemParameters.FullPrimaryScreenHeight + 15);
                    System.Windows.Application.Current.MainWindow.Width = double.NaN;
                }
            }

            _customLogger.Log("++++++++++++++++++++++++++++++++++++++++++++++++++", Category.Warn, Priority.Medium, GetType());
            _customLogger.Log("QUATETRO tracker -- Loading QUATETRO", Category.Warn, Priority.Medium, GetType());
            _customLogger.Log("QUATETRO tracker -- Machine Name: " + System.Environment.MachineName, Category.Warn, Priority.Medium, GetType());
            Microsoft.VisualBasic.Devices.ComputerInfo ci = new Microsoft.VisualBasic.Devices.ComputerInfo();
            // Memory is logged in MiB by integer division by 1024 × 1024: 17,179,869,184 bytes
            // logs as 16384.
            _customLogger.Log("QUATETRO tracker -- Total Physical Memory: " + (ci.TotalPhysicalMemory / 1048576).ToString(), Category.Warn, Priority.Medium, GetType());
            _customLogger.Log("QUATETRO tracker -- Available Physical Memory: " + (ci.AvailablePhysicalMemory / 1048576).ToString(), Category.Warn, Priority.Medium, GetType());

            // The service is a singleton, so this is the same instance any other resolver gets;
            // the task StartAsync returns is not awaited, so the window is shown without waiting
            // for the service.
            var _backgroundTask = this.Container.Resolve<ISignalRBackgroundService>();
            System.Threading.CancellationToken _stoppingToken = new System.Threading.CancellationToken();
            _backgroundTask.StartAsync(_stoppingToken);

            // Hooked before Show, so any close of the window runs the update check and the
            // shutdown.
            System.Windows.Application.Current.MainWindow.Closed += MainWindow_Closed;

            System.Windows.Application.Current.MainWindow.Show();

            base.OnInitialized();
        }
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // The updater is launched only when an update was reported and the config does not
            // suppress it, with BlackboxWillTriggerRestart passed to the command; logging and
            // shutdown follow in both cases.
            var quatetroConfig = Container.Resolve<IQuatetroConfig>();
            if (!quatetroConfig.SuppressUpdate && UpdateAvailable)
            {
                Container.Resolve<ILaunchUpdaterCommand>().Execute(quatetroConfig.BlackboxWillTriggerRestart);
            }

            Container.Resolve<ICustomLogger>().Log("QUATETRO tracker -- Closing QUATETRO", Category.Warn, Priority.Medium, GetType());
            System.Windows.Application.Current.Shutdown();
        }
        protected override void OnStartup(StartupEventArgs e) 
        {
            base.OnStartup(e);
        }
        #endregion

        #region events

        /// <summary>
        /// Defaults to false, so without an UpdateAvailableEvent reporting true the close path
        /// never launches the updater.
        /// </summary>
        public bool UpdateAvailable { get; set; } = false;

        #endregion

        #region methods
        private void ChangeUpdateAvailable(bool isUpdateAvailable)
        {
            UpdateAvailable = isUpdateAvailable;
        }
        /// <summary>
        /// Returns false as soon as one process snapshot lacks the updater and true only if all
        /// three snapshots contain it; each hit waits one second, so a running updater delays
        /// startup by about three seconds.
        /// </summary>
        private bool IsBlackboxRunning()
        {
            // To solve a potential race condition, the Player will check three times before allowing startup

            for (var attempts = 0; attempts < 3; attempts++)
            {
                // Each pass takes a fresh WMI snapshot of Win32_Process and compares each name
                // property exactly, letter case included.
                var processList = new System.Management.ManagementClass("Win32_Process").GetInstances().Cast<ManagementObject>();
                if (!processList.Any(x => x["name"].ToString() == "BriraTix.Update.Blackbox.exe"))
                {
                    return false;
                }

                Task.Delay(1000).Wait();
            }

            return true;
        }
        /// <summary>
        /// Chosen by exact match of the current culture name; fr-CA and fr-FR share the French
        /// text, and any other culture, es-ES for one, gets the English text.
        /// </summary>
        private string PlayerNeedsRestartText
        {
            get
            {
                return
                    (System.Globalization.CultureInfo.CurrentCulture.Name) switch
                    {
                        "es-MX" => "QUATETRO Player ha detectado un problema y se reiniciará para solucionarlo. Es posible que algunos ajustes del reproductor se restablezcan a sus valores predeterminados.",
                        "pt-BR" => "QUATETRO Player encontrou um problema e irá reiniciar para corrigir este problema. Certas configurações do Player podem ser redefinidas para seus valores padrão.",
                        "de-DE" => "QUATETRO Player ist auf ein Problem gestoßen und wird neu gestartet, um dieses Problem zu beheben. Bestimmte Player-Einstellungen werden möglicherweise auf ihre Standardwerte zurückgesetzt.",
                        "fr-CA" or "fr-FR" => "QUATETRO Player a rencontré un problème et redémarrera pour résoudre ce problème. Certains paramètres du lecteur va être réinitialisés à leurs valeurs par défaut.",
                        _ => "QUATETRO Player has encountered a problem and will restart to fix this issue. Certain Player settings may be reset to their default values."
                    };
            }
        }
        /// <summary>
        /// Reading one setting forces the user config to load, and a ConfigurationErrorsException
        /// then marks it as corrupt. The file named in the inner exception is deleted, the restart
        /// notice is shown, a new player is started and this process is killed, so no later startup
        /// step runs.
        /// </summary>
        private void CheckUserConfig()
        {
            try
            {
                if (Shell.Properties.Settings.Default != null)
                {
                    _ = Shell.Properties.Settings.Default.Expender;
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                File.Delete(((ConfigurationErrorsException)ex.InnerException).Filename);
                System.Windows.MessageBox.Show(PlayerNeedsRestartText);
                RestartUtils.RestartPlayer();
                Process.GetCurrentProcess().Kill();
            }
        }
        #endregion
    }
}
