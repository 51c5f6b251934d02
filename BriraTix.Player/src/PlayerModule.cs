/*
 * Sets up the player feature for a Prism application: it registers the player's commands, course
 * models, services and view models with the container, and builds one shared web view control that
 * several consumers resolve by name. Several factory registrations resolve their dependencies
 * through the static ContainerLocator when they run, so those dependencies must already be
 * registered by then. After registration, OnInitialized maps the player views to named regions.
 * Two timer classes wrap System.Timers.Timer: setTimer creates and enables the timer, and start,
 * stop and disposeTimer do nothing until setTimer has run.
 */
namespace BriraTix.Player
{
    using System;
    using System.IO;
    using System.Timers;
    using Alchemy.Player.Domain.Interfaces.Repositories;
    using BriraTix.Core.Interface;
    using BriraTix.Player.Commands;
    using BriraTix.Player.Model;
    using BriraTix.Player.Services;
    using BriraTix.Player.View;
    using BriraTix.Player.ViewModel;
    using Alchemy.WebView;
    using EO.WebEngine;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Regions;

    /// <summary>
    /// Player Module Class.
    /// </summary>
    [Module(ModuleName = "PlayerModule")]
    public class PlayerModule : IModule
    {
        /// <summary>Registers the types.</summary>
        /// <param name="containerRegistry">The container registry.</param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The logger is resolved before the try block so both catch blocks can use it. It
            // comes from ContainerLocator rather than the registry, so ICustomLogger must already
            // be registered when this method runs.
            ICustomLogger logger = ContainerLocator.Container.Resolve<ICustomLogger>();
            try
            {
                // Plain Register is transient, so each resolve returns a new command instance.
                containerRegistry.Register<ICourseExitViewCommand, CourseExitViewCommand>();
                containerRegistry.Register<ICoursePauseExitViewCommand, CoursePauseExitViewCommand>();
                containerRegistry.Register<ICloseExitViewCommand, CloseExitViewCommand>();
                containerRegistry.Register<IClosePlayerWindowCommand, ClosePlayerWindowCommand>();
                containerRegistry.Register<IClosePlayerWindowEditPlaylistCommand, ClosePlayerWindowEditPlaylistCommand>();
                containerRegistry.Register<ICourseExitReturnMainCommand, CourseExitReturnMainCommand>();
                containerRegistry.Register<ICourseSkipCommand, CourseSkipCommand>();
                containerRegistry.Register<IPlaylistContinueCommand, PlaylistContinueCommand>();
                containerRegistry.Register<IOpenManageRemotesCommand, OpenManageRemotesCommand>();
                containerRegistry.Register<ICloseManageRemotesCommand, CloseManageRemotesCommand>();
                containerRegistry.Register<IBarChartViewCommand, BarChartViewCommand>();
                containerRegistry.Register<ICloseBarChartViewCommand, CloseBarChartViewCommand>();
                containerRegistry.Register<IRemovePlayerEnrolledUserCommand, RemovePlayerEnrolledUserCommand>();
                containerRegistry.Register<IRemoteIdCommand, RemoteIdCommand>();
                containerRegistry.Register<IRemoteChangeCommand, RemoteChangeCommand>();

                // These models are transient as well, so PlayerViewModel gets its own instances of
                // them when its factory runs.
                containerRegistry.Register<ITrainingRecord, TrainingRecord>();
                containerRegistry.Register<ICoursePlayback, CoursePlayback>();
                containerRegistry.Register<ICourseData, CourseData>();
                containerRegistry.Register<ICourseReport, CourseReport>();
                containerRegistry.Register<ICourseRemotes, CourseRemotes>();
                containerRegistry.Register<ICourseTrainingRecord, CourseTrainingRecord>();
                containerRegistry.Register<ICourseQuestionResponses, CourseQuestionResponses>();

                // Debug is on only when the config value equals "YES" ignoring case, so "yes"
                // gives true and "Y" gives false. If the lookup throws, control jumps to the catch
                // blocks and no later registration in this method is made.
                bool isDebug = ContainerLocator.Container.Resolve<IQuatetroConfig>().getConfigValue("//startup//debug").Equals("YES", StringComparison.InvariantCultureIgnoreCase);
                // The path is built from the application's base directory and is passed to the web
                // view together with the debug flag.
                string cefPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alchemy.EOMemTool.exe");
                // Exactly one control is created here under the name "webViewController", and
                // HtmlView, WebViewControlService and PlayerViewModel resolve that same name, so
                // they all share it.
                containerRegistry.RegisterInstance(new WebViewControl(isDebug, cefPath), "webViewController");

                EngineOptions.Default.SetDefaultBrowserOptions(new BrowserOptions
                {
                    EnableWebSecurity = false,
                });

                // This is a named instance, so consumers must resolve it as "SelectedItemsPlayer".
                // Its IMessages dependency is resolved now, at registration time, not later when
                // the list is used.
                containerRegistry.RegisterInstance<IEnrolledUserList>(
                    new EnrolledUserList(ContainerLocator.Container.Resolve<IMessages>()), 
                    "SelectedItemsPlayer");

                // The instance is built now, so every resolve returns this same PlayerPopupTimer
                // along with its single timer field.
                containerRegistry.RegisterInstance<IPlayerPopupTimer>(new PlayerPopupTimer());

                // The singleton is created on first resolve, and later callers share it and its
                // timer.
                containerRegistry.RegisterSingleton<IPlayerTimer, PlayerTimer>();

                // The factory runs on every resolve, so each service is new while the web view it
                // wraps stays the shared named instance.
                containerRegistry.Register<IWebViewControlService>(() => new WebViewControlService(ContainerLocator.Container.Resolve<WebViewControl>("webViewController"), ContainerLocator.Container.Resolve<ICustomLogger>(), ContainerLocator.Container.Resolve<IQuatetroConfig>(), ContainerLocator.Container.Resolve<IEventAggregator>()));
                // The singleton factory runs once, on first resolve, and resolves all eighteen
                // dependencies at that moment. Repositories and config types that this method does
                // not register must be registered by then.
                containerRegistry.RegisterSingleton<IPlayerViewModel>(() => new PlayerViewModel(ContainerLocator.Container.Resolve<IQuatetroConfig>(), ContainerLocator.Container.Resolve<IQuatetroRegistry>(), ContainerLocator.Container.Resolve<IRegionManager>(), ContainerLocator.Container.Resolve<ISerialClass>(), ContainerLocator.Container.Resolve<IMessages>(), ContainerLocator.Container.Resolve<IWebViewControlService>(), ContainerLocator.Container.Resolve<IConnectionModel>(), ContainerLocator.Container.Resolve<ICustomLogger>(), ContainerLocator.Container.Resolve<ICoursePlayback>(), ContainerLocator.Container.Resolve<ICourseData>(), ContainerLocator.Container.Resolve<ICourseReport>(), ContainerLocator.Container.Resolve<ICourseRemotes>(), ContainerLocator.Container.Resolve<ICourseQuestionResponses>(), ContainerLocator.Container.Resolve<WebViewControl>("webViewController"), ContainerLocator.Container.Resolve<IEventAggregator>(), ContainerLocator.Container.Resolve<ICourseRepository>(), ContainerLocator.Container.Resolve<ITestRepository>(), ContainerLocator.Container.Resolve<ICourseConfigsXML>()));

                containerRegistry.RegisterSingleton<IManageRemotesViewModel, ManageRemotesViewModel>();

                containerRegistry.Register<IPlayerViewCommand, PlayerViewCommand>();
            }
            catch (FileNotFoundException ex)
            {
                // Both handlers only log, so module loading goes on without any registration that
                // comes after the failing line.
                logger.LogException(ex);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>Called when [initialized].</summary>
        /// <param name="containerProvider">The container provider.</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Views are created when their regions are filled. HtmlView resolves
            // "webViewController", so RegisterTypes must have got past that registration.
            var regionmanager = containerProvider.Resolve<IRegionViewRegistry>();

            // Region.
            regionmanager.RegisterViewWithRegion("PlayerHtmlRegion", typeof(HtmlView));
            regionmanager.RegisterViewWithRegion("PlayerPauseRegion", typeof(PauseView));
            regionmanager.RegisterViewWithRegion("EnrolledUser-PlayerCourseRegion", typeof(EnrolledUsersPlayerView));
            regionmanager.RegisterViewWithRegion("EnrolledUser-PlayerCommandRegion", typeof(CommandsView));
        }
    }

    /// <summary>Popup Player Timer.</summary>
    public class PlayerPopupTimer : IPlayerPopupTimer
    {
        /// <summary>
        /// The field stays null until setTimer runs, which is why the other methods check it first.
        /// </summary>
        public Timer aTimer;

        /// <summary>Sets the timer.</summary>
        /// <param name="afd">The elapsed event handler.</param>
        /// <param name="timeOUT">The time OUT.</param>
        public void setTimer(ElapsedEventHandler afd, int timeOUT)
        {
            // The interval is in milliseconds and must be greater than zero, or the constructor
            // throws ArgumentException. Calling setTimer again replaces the field without stopping
            // the earlier timer, so call disposeTimer first.
            this.aTimer = new Timer(timeOUT);

            // Hook up the Elapsed event for the timer.
            this.aTimer.Elapsed += new ElapsedEventHandler(afd.Invoke);

            this.aTimer.Interval = timeOUT;
            // Enabling the timer starts it. Because AutoReset is on by default, the handler runs
            // every timeOUT milliseconds on a thread-pool thread, not on the UI thread.
            this.aTimer.Enabled = true;
        }

        /// <summary>Disposes the timer.</summary>
        public void disposeTimer()
        {
            if (this.aTimer != null)
            {
                // The field is not cleared afterwards, so calling start after disposal reaches a
                // disposed timer, which throws ObjectDisposedException.
                this.aTimer.Dispose();
            }
        }

        /// <summary>Starts this instance.</summary>
        public void start()
        {
            if (this.aTimer != null)
            {
                // Start and Stop are equivalent to setting Enabled to true or false.
                this.aTimer.Start();
            }
        }

        /// <summary>Stops this instance.</summary>
        public void stop()
        {
            if (this.aTimer != null)
            {
                this.aTimer.Stop();
            }
        }
    }

    /// <summary>
    /// Player Timer.
    /// </summary>
    public class PlayerTimer : IPlayerTimer
    {
        /// <summary>
        /// The timer.
        /// </summary>
        public Timer aTimer;

        /// <summary>Sets the timer.</summary>
        /// <param name="afd">The elapsed event handler.</param>
        /// <param name="timeOUT">The time OUT.</param>
        public void setTimer(ElapsedEventHandler afd, int timeOUT)
        {
            // PlayerTimer is registered as a container singleton, so a setTimer call from any
            // consumer replaces the timer and handler for all of them.
            this.aTimer = new Timer(timeOUT);

            // Hook up the Elapsed event for the timer.
            this.aTimer.Elapsed += new ElapsedEventHandler(afd.Invoke);

            this.aTimer.Interval = timeOUT;
            // The timer fires repeatedly every timeOUT milliseconds until stop or disposeTimer is
            // called.
            this.aTimer.Enabled = true;
        }

        /// <summary>Disposes the timer.</summary>
        public void disposeTimer()
        {
            if (this.aTimer != null)
            {
                // After Dispose, the timer stays referenced here and cannot be restarted; call
                // setTimer to build a new one.
                this.aTimer.Dispose();
            }
        }

        /// <summary>Starts this instance.</summary>
        public void start()
        {
            if (this.aTimer != null)
            {
                this.aTimer.Start();
            }
        }

        /// <summary>Stops this instance.</summary>
        public void stop()
        {
            if (this.aTimer != null)
            {
                this.aTimer.Stop();
            }
        }
    }
}
