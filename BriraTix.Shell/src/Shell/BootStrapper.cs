/*
 * Configures and starts a Prism/Unity WPF desktop application. Run first checks that the user
 * settings file loads; if it is corrupt, it deletes the file and restarts the process. It then
 * hands control to the base Prism bootstrapper, which calls CreateLogger, CreateModuleCatalog,
 * ConfigureRegionAdapterMappings, CreateShell and InitializeShell in that order before
 * initializing modules. CreateShell registers the services and repositories, and InitializeShell
 * sizes and shows the main window. The UpdateAvailable flag is set by an event subscription made
 * in InitializeShell and read when the main window closes to decide whether to launch the updater.
 */
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Core.Commands;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Core.Prism.Infrastructure;
using BriraTix.Core.Service;
using BriraTix.Shell.Model;
using BriraTix.Shell.ViewModel;
using BriraTix.Shell.Views;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using Microsoft.VisualBasic.Devices;

namespace BriraTix.Shell
{
    public class BootStrapper : UnityBootstrapper
    {
        /// <summary>
        /// Picks the restart notice by exact match on the current culture name. For example,
        /// "fr-CA" and "fr-FR" share the French text, while "es-ES" or plain "de" fall through to
        /// the English default.
        /// </summary>
        private string PlayerNeedsRestartText
        {
            get
            {
                switch (System.Globalization.CultureInfo.CurrentCulture.Name)
                {
                    case "es-MX":
                        return "QUATETRO Player ha detectado un problema y se reiniciará para solucionarlo. Es posible que algunos ajustes del reproductor se restablezcan a sus valores predeterminados."; 
                    case "pt-BR":
                        return "QUATETRO Player encontrou um problema e irá reiniciar para corrigir este problema. Certas configurações do Player podem ser redefinidas para seus valores padrão.";
                    case "de-DE":
                        return "QUATETRO Player ist auf ein Problem gestoßen und wird neu gestartet, um dieses Problem zu beheben. Bestimmte Player-Einstellungen werden möglicherweise auf ihre Standardwerte zurückgesetzt.";
                    case "fr-CA":
                    case "fr-FR":
                        return "SYSTEM Player a rencontré un problème et redémarrera pour résoudre ce problème. Certains paramètres du lecteur va être réinitialisés à leurs valeurs par défaut.";
                    default:
                        return "QUATETRO Player has encountered a problem and will restart to fix this issue. Certain Player settings may be reset to their default values.";
                }
            }
        }

        #region Public Properties
        /// <summary>
        /// Written only by ChangeUpdateAvailable when UpdateAvailableEvent is published. It stays
        /// false until then, so closing the window before any such event never launches the
        /// updater.
        /// </summary>
        public Boolean UpdateAvailable { get; set; }
        #endregion Public Properties

        #region Helpers
        /// <summary>
        /// Prism calls this first in Run. CreateShell later casts the resolved ILoggerFacade to
        /// ICustomLogger, so the object returned here must implement both.
        /// </summary>
        protected override ILoggerFacade CreateLogger()
        {
            return new CustomLogger();
        }

        /// <summary>
        /// Prism's ConfigurationModuleCatalog reads the module list from the application
        /// configuration file rather than from code.
        /// </summary>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }

        /// <summary>
        /// Reading any setting forces the user settings file to load, which is where a corrupt file
        /// surfaces as ConfigurationErrorsException. The inner exception carries the path of the
        /// bad file.
        /// </summary>
        private void CheckUserConfig()
        {
            try
            {
                if (BriraTix.Shell.Properties.Settings.Default != null)
                {
                    // The value is discarded; the read exists only to trigger loading and
                    // validation.
                    _ = BriraTix.Shell.Properties.Settings.Default.Expender;
                }
            }
            catch (ConfigurationErrorsException exception)
            {
                // Removing the file makes the next start fall back to default values, which is why
                // the notice warns that settings may be reset.
                File.Delete(((ConfigurationErrorsException)exception.InnerException).Filename);
                MessageBox.Show(PlayerNeedsRestartText, "", MessageBoxButton.OK);
                // A new instance is started first, then this process is killed so that Run never
                // continues on the broken configuration.
                RestartUtils.RestartPlayer();
                Process.GetCurrentProcess().Kill();
            }
        }


        #endregion Helpers

        /// <summary>
        /// Override the run method.
        /// </summary>
        public override void Run(bool runWithDefaultConfiguration)
        {
            // Must run before base.Run, because CreateShell and InitializeShell read settings such
            // as Fullscreen.
            CheckUserConfig();
            // Returns only after the shell has been created, initialized and shown and the modules
            // initialized. Everything registered below is therefore added after that point.
            base.Run(runWithDefaultConfiguration);

            // Create settings object and register it to the container
            string executablePath = Assembly.GetExecutingAssembly().Location;

            Settings settings = new Settings();
            settings.AppendToLogFile = BriraTix.Shell.Properties.Settings.Default.AppendToLogfile;
            // Goes one folder up from the executable's folder. For an assembly in "X\bin\", this
            // gives "X\bin\..\data\", which resolves to "X\data\".
            settings.DataPath = Path.GetDirectoryName(executablePath) + @"\..\data\";
            settings.LogCategory = BriraTix.Shell.Properties.Settings.Default.LogCategory;
            settings.ThreadOption = BriraTix.Shell.Properties.Settings.Default.ThreadOption;


            // Registered with a container-controlled lifetime, so every resolve of ISettings
            // returns this same object.
            Container.RegisterInstance(typeof(ISettings), settings, new ContainerControlledLifetimeManager());

            //Set up Event Aggregator
            Container.Resolve<IEventAggregator>().GetEvent<SubscribeToPrismEvent>().Publish(ThreadOption.PublisherThread);
            // An open generic mapping, so resolving IEventAggregatorResolver<T> for any T builds
            // EventAggregatorResolver<T>.
            Container.RegisterType(typeof(IEventAggregatorResolver<>), typeof(EventAggregatorResolver<>));

            // No lifetime manager is given, so each resolve creates a new instance.
            Container.RegisterType<IShowChildWindow, ShowChildWindow>();


            // Pull in copyright and company name
            object[] copyrights = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            Container.RegisterInstance("Copyright", ((AssemblyCopyrightAttribute)copyrights[0]).Copyright);

            object[] companyNames = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            Container.RegisterInstance("CompanyName", ((AssemblyCompanyAttribute)companyNames[0]).Company);
        }

        /// <summary>
        /// Creates the shell or main window of the application.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            // The ILoggerFacade in the container is the object from CreateLogger. Registering it
            // again under ICustomLogger makes both interfaces resolve to one logger instance.
            Container.RegisterInstance<ICustomLogger>(
                (ICustomLogger)this.Container.Resolve<ILoggerFacade>(),
                new ContainerControlledLifetimeManager()
                );

            // Register some objects
            Container.RegisterType<IShellViewModel, ShellViewModel>();
            // These mappings, like most below, are transient: each resolve builds a new object.
            Container.RegisterType<IUserSettings, UserSettings>();
            Container.RegisterType<IWPFMessageBoxShowCore, WPFMessageBoxShowCore>();


            // Register objects for SQlite
            DynamicDatabaseConnection DynamicConnection = new DynamicDatabaseConnection();
            // The connection string is computed once here and passed to every
            // SqliteConnectionProvider the container creates.
            Container.RegisterType<IDatabaseConnectionProvider, SqliteConnectionProvider>(new InjectionConstructor(DynamicConnection.ConnectionString));
            Container.RegisterType<IDapperWrapper, DapperWrapper>();

            // The feature flag is checked once, at shell creation, so toggling it later has no
            // effect until the next start.
            if (FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
            {
                Container.RegisterType<IDataEncryptionService, DataEncryptionService>();
            }
            else
            {
                Container.RegisterType<IDataEncryptionService, DisabledDataEncryptionService>();
            }

            Container.RegisterType<ICourseRepository, CourseRepository>();
            Container.RegisterType<ITestRepository, TestRepository>();
            Container.RegisterType<IQuestionRepository, QuestionRepository>();
            Container.RegisterType<IAnswerRepository, AnswerRepository>();

            // InjectionConstructor makes Unity use the constructor that takes a single
            // ICustomLogger, filled from the container.
            Container.RegisterType<IGatherAnalyticsService, GatherAnalyticsService>(new InjectionConstructor(new ResolvedParameter<ICustomLogger>()));

            // Singleton lifetime, so all consumers share one languages service.
            Container.RegisterType<ILanguagesService, LanguagesService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IUserGroupRepository, UserGroupRepository>();
            Container.RegisterType<IFacilitatorRepository, FacilitatorRepository>();

            Container.RegisterType<ILaunchUpdaterCommand, LaunchUpdaterCommand>();
            Container.RegisterType<IRestService, RestService>();
            Container.RegisterType<IUpdateMetadataService, UpdateMetadataService>();
            Container.RegisterType<IDownloadService, DownloadService>();
            Container.RegisterType<IPlayerVersionService, PlayerVersionService>();
            Container.RegisterType<IBlackboxVersionService, BlackboxVersionService>();
            Container.RegisterType<IPlayerUpdateWorker, PlayerUpdateWorker>();
            Container.RegisterType<IBlackboxUpdateWorker, BlackboxUpdateWorker>();
            // Singleton lifetime, so every consumer sees the same updater task and its state.
            Container.RegisterType<IUpdaterTask, UpdaterTask>(new ContainerControlledLifetimeManager());

            // Fully qualified so the Dapper infrastructure classes are the ones bound.
            Container.RegisterType<ICreateSQLiteDatabase, Alchemy.Player.Infrastructure.Dapper.CreateSQLiteDatabase>();
            Container.RegisterType<IUpdateSQLiteDatabase, Alchemy.Player.Infrastructure.Dapper.UpdateSQLiteDatabase>();

            // Unity builds the concrete Shell view and its dependencies from the registrations
            // above. Prism stores the result in Shell, which InitializeShell later casts to
            // Window.
            return Container.Resolve<Views.Shell>();
        }

        /// <summary>
        /// Changes the value of UpdateAvailable 
        /// </summary>
        private void ChangeUpdateAvailable(Boolean isUpdateAvailable)
        {
            // Subscribed to UpdateAvailableEvent in InitializeShell; MainWindow_Closed reads the
            // result.
            UpdateAvailable = isUpdateAvailable;
        }

        // Returns whether the Blackbox updater process is running.
        private bool IsBlackboxRunning()
        {
            // Check three times, a second apart, so that a briefly running process does not count as running.
            for (int i = 0; i < 3; i++)
            {
                // Returns false as soon as one snapshot lacks the process, and waits a second only
                // after a snapshot finds it. If it is found all three times, the loop blocks about
                // three seconds, including the delay after the last check, before returning true.
                var wmiQuery = new System.Management.ManagementClass("Win32_Process");
                var list = wmiQuery
                            .GetInstances()
                            .Cast<System.Management.ManagementObject>()
                            .Any(x => x["name"].ToString() == "BriraTix.Update.Blackbox.exe");

                if (list == false)
                {
                    return false;
                }
                else
                {
                    Task.Delay(1000).Wait();
                }
            }


            // Still running after all checks.
            return true;
        }

        /// <summary>
        /// The running-process check comes before base.InitializeShell, so if the process is found,
        /// the application exits before any window is set up or shown.
        /// </summary>
        protected override void InitializeShell()
        {
            ICustomLogger logger = Container.Resolve<ICustomLogger>();

            //A situation could exist where an update is in progress but a restart of the Player was triggered, by a user for example
            //If that were the case, quit the Player
            if (IsBlackboxRunning() == true)
            {
                ((ILoggerFacade)logger).Log("Blackbox is currently running. Exiting with Error Code 1.", Category.Warn, Priority.High);
                // Environment.Exit ends the process, so the return after it is never reached.
                Environment.Exit(1);
                return;
            }

            // Create and show the shell - called after ConfigureContainer
            base.InitializeShell();

            // Must explicitly assign shell to MainWindow
            Application.Current.MainWindow = (Window)this.Shell;

            // Both subscriptions use this aggregator. The message box handler shows the dialog
            // modally and passes its possibly null result to the caller's OnCompleteAction.
            IEventAggregator eventAggregator = Container.Resolve<IEventAggregator>();

            //Listen for update available event
            eventAggregator.GetEvent<UpdateAvailableEvent>().Subscribe(ChangeUpdateAvailable);

            //Set up handling of messageBox event
            eventAggregator.GetEvent<MessageBoxEvent>().Subscribe(delegate (MessageBoxEventParameters obj)
            {
                //Create the TitleAndIconDialog window
                TitleAndIconDialog messageBox = new TitleAndIconDialog();

                // Show the window
                CustomMessageBoxResult? result = messageBox.ShowModal(obj.WindowTitle, obj.MessageTitle, obj.MessageText, obj.MessageBoxIcon, obj.WindowIcon, obj.ButtonDefs);

                // Call the OnComplete action
                obj.OnCompleteAction(result);
            }
            );


            // Registered as an instance so other components share this object; its DataLocation is
            // also used just below to locate the XML file.
            GetRegistry getRegistry = new GetRegistry(logger);
            Container.RegisterInstance<IQuatetroRegistry>(getRegistry);

            GetQuatetroSpecific getQuatetroSpecific = new GetQuatetroSpecific(logger);
            String filename = getRegistry.DataLocation + "\\quatetro_specific.xml";
            // Starts empty, so a missing XML file leads to normal mode.
            String quatetroSelfServiceMode = "";
            if (File.Exists(filename))
            {
                getQuatetroSpecific.LoadQuatetroSpecific(filename);
                quatetroSelfServiceMode = getQuatetroSpecific.GetConfigValue("//training_module//selfservice_mode");
            }


            // ToLower makes the match case-insensitive, so "Yes" and "YES" also select kiosk mode.
            if (quatetroSelfServiceMode.ToLower() == "yes")
            {
                logger.Log("QUATETRO tracker -- Loading QUATETRO Player in Kiosk Mode", category: Category.Info, priority: Priority.High,
                    sender: GetType());

                // Kiosk mode
                Application.Current.MainWindow.ResizeMode = ResizeMode.NoResize;
                // No border and no resizing combined with Maximized makes the window cover the
                // whole screen.
                Application.Current.MainWindow.WindowStyle = WindowStyle.None;
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
            else
            {
                // Normal mode
                logger.Log("QUATETRO tracker -- Loading QUATETRO Player in Normal Mode", category: Category.Info, priority: Priority.High,
                    sender: GetType());
                // Fullscreen maximizes the window but keeps the normal border and title bar,
                // unlike kiosk mode.
                if (BriraTix.Shell.Properties.Settings.Default.Fullscreen)
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    Application.Current.MainWindow.WindowState = WindowState.Maximized;
                }
                else
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // FullPrimaryScreenHeight plus 15, rounded by Convert.ToInt32; for example,
                    // 1040 gives 1055. A Width of NaN lets WPF size the width to the content.
                    Application.Current.MainWindow.Height = Convert.ToInt32(SystemParameters.FullPrimaryScreenHeight + 15);
                    Application.Current.MainWindow.Width = double.NaN;
                }
            }

            logger.Log("++++++++++++++++++++++++++++++++++++++++++++++++++", category: Category.Info, priority: Priority.High,
                    sender: GetType());
            logger.Log("QUATETRO tracker -- Loading QUATETRO", category: Category.Info, priority: Priority.High,
                    sender: GetType());
            logger.Log("QUATETRO tracker -- Machine Name: " + Environment.MachineName, category: Category.Info, priority: Priority.High,
                    sender: GetType());
            // Integer division converts bytes to mebibytes and drops the fraction; for example,
            // 8,589,934,592 bytes logs as 8192.
            logger.Log("QUATETRO tracker -- Total Physical Memory: " + (new ComputerInfo().TotalPhysicalMemory / 1024 / 1024).ToString(), category: Category.Info, priority: Priority.High,
                    sender: GetType());
            logger.Log("QUATETRO tracker -- Available Physical Memory: " + (new ComputerInfo().AvailablePhysicalMemory / 1024 / 1024).ToString(), category: Category.Info, priority: Priority.High,
                    sender: GetType());

            //create a SQLite database
            Container.Resolve<ICreateSQLiteDatabase>().CreateDatabaseIfNotExist();
            // Runs after creation, so any update step works on a database that already exists.
            Container.Resolve<IUpdateSQLiteDatabase>().UpdateIfNeeded();


            // Attached before Show so that closing the window always reaches the updater check and
            // Shutdown.
            Application.Current.MainWindow.Closed += MainWindow_Closed;
            Application.Current.MainWindow.Show();


        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // IQuatetroConfig is resolved at close time and must already be registered by then.
            IQuatetroConfig config = Container.Resolve<IQuatetroConfig>();
            Boolean BlackboxWillTriggerRestart = config.BlackboxWillTriggerRestart;
            // Launches the updater only when updates are not suppressed and an update was
            // reported; the restart flag is passed through to the command.
            if(config.SuppressUpdate == false && UpdateAvailable == true)
            {
                Container.Resolve<ILaunchUpdaterCommand>().Execute(BlackboxWillTriggerRestart);

            }

            Container.Resolve<ICustomLogger>().Log("QUATETRO tracker -- Closing QUATETRO", category: Category.Info, priority: Priority.High,
                    sender: GetType());

            // Shuts the application down explicitly after logging, rather than depending on the
            // shutdown mode.
            Application.Current.Shutdown();
        }


        /// <summary>
        /// Configures the Region Adapter mappings.
        /// </summary>
        /// <returns>The RegionAdapterMappings instance containing all the mappings.</returns>
        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            // Prism calls this before CreateShell, so any region declared on a StackPanel in the
            // shell gets the StackPanel adapter in addition to the default mappings.
            RegionAdapterMappings mappings = base.ConfigureRegionAdapterMappings();
            mappings.RegisterMapping(typeof(StackPanel), this.Container.Resolve<StackPanelRegionAdapter>());
            return mappings;
        }

    }
}
