/*
 * Registers this module's webservice services and views with the Prism container, then places its
 * status views into footer regions. RegisterTypes resolves the logger, config, registry,
 * algorithms and authentication services from the global container while it is still registering,
 * so other modules must have registered those first. The SOAP connection is built and filled from
 * config once, during registration. That one SimpleSoap object, the DownloadQueue singleton and
 * several named ObservableCollection instances are shared by every consumer that resolves them.
 * OnInitialized runs after registration and only touches regions that already exist.
 */
using System;
using System.Collections.ObjectModel;
using Alchemy.RestApi;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Interface;
using BriraTix.Course.Model;
using BriraTix.Webservice.Commands;
using BriraTix.Webservice.Model;
using BriraTix.Webservice.Services;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using BriraTix.Webservice.View;
using BriraTix.Core.Infrastructure;
using System.Security;
using BriraTix.Webservice.ViewModel;
using Alchemy.Player.Domain.Interfaces.Repositories;

namespace BriraTix.Webservice.Module
{
    /// <summary>
    /// Prism module whose RegisterTypes and OnInitialized are called by the module catalog, in that
    /// order.
    /// </summary>
    public class WebserviceModule : IModule
    {
        /// <summary>
        /// The same agent string is passed to every REST client built by the factory lambdas below,
        /// so changing it changes the value sent by each of them.
        /// </summary>
        private const string WebServiceUserAgent = "Player";

        /// <summary>
        /// Register gives a new instance on each resolve and RegisterSingleton gives one shared
        /// instance. Services resolved here through ContainerLocator must already exist, or
        /// registration fails before any type below is added.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Read from the global container rather than containerRegistry, so ICustomLogger has
            // to be registered by a module loaded earlier.
            Core.Interface.ICustomLogger _logger = ContainerLocator.Container.Resolve<ICustomLogger>();

            // One view model is shared by all the transient commands registered after it, so a
            // state change made by one command is seen by the others.
            containerRegistry.RegisterSingleton<IWebserviceViewModel, WebserviceViewModel>();
            containerRegistry.Register<IDownloadCoursesCommand, DownloadCoursesCommand>();
            containerRegistry.Register<IDownloadUsersCommand, DownloadUsersCommand>();
            containerRegistry.Register<IDownloadCoursesAndUsersCommand, DownloadCoursesAndUsersCommand>();
            containerRegistry.Register<IAutomaticDownloadCoursesAndUsersCommand, AutomaticDownloadCoursesAndUsersCommand>();
            containerRegistry.Register<IPutTrainingRecordsCommand, PutTrainingRecordsCommand>();
            containerRegistry.Register<ICloseWebserviceViewCommand, CloseWebserviceViewCommand>();
            containerRegistry.Register<INetConnection, NetConnection>();
            // Factory lambdas are used because these clients take the agent string in their
            // constructor, and each resolve builds a fresh client.
            containerRegistry.Register<IRestUser>(() => new RestUser(WebServiceUserAgent));
            containerRegistry.Register<IRestEmployerInfo>(() => new RestEmployerInfo(WebServiceUserAgent));
            containerRegistry.Register<IRestCapabilities>(() => new RestCapabilities(WebServiceUserAgent));
            containerRegistry.Register<IRestCourse>(() => new RestCourse(WebServiceUserAgent));
            containerRegistry.Register<IRestLongLifeToken>(() => new RestLongLifeToken(WebServiceUserAgent));
            containerRegistry.Register<IRestTest>(() => new RestTest(WebServiceUserAgent));
            containerRegistry.Register<IRestEvaluation>(() => new RestEvaluation(WebServiceUserAgent));
            containerRegistry.Register<IRestWorksite>(() => new RestWorksite(WebServiceUserAgent));
            containerRegistry.Register<IRestCategory>(() => new RestCategory(WebServiceUserAgent));
            containerRegistry.Register<IRestLearningPlans>(() => new RestLearningPlans(WebServiceUserAgent));
            containerRegistry.Register<IRestParentCourses>(() => new RestParentCourses(WebServiceUserAgent));
            containerRegistry.Register<IRestEventLog>(() => new RestEventLog(WebServiceUserAgent));
            containerRegistry.Register<IRestTunables>(() => new RestTunables(WebServiceUserAgent));

            ////***************WebserviceView area***************
            containerRegistry.RegisterSingleton<IWebserviceDownloadViewModel, WebserviceDownloadViewModel>();
            // The download view model above is a singleton, so each new command instance works on
            // the same download state.
            containerRegistry.Register<IWebserviceDownloadViewCommand, WebserviceDownloadViewCommand>();
            containerRegistry.Register<IWebserviceDownloadCloseCommand, WebserviceDownloadCloseCommand>();
            containerRegistry.Register<IWebserviceDownloadSaveCommand, WebserviceDownloadSaveCommand>();
            containerRegistry.Register<IWebserviceDownloadControlPanelViewCommand, WebserviceDownloadControlPanelViewCommand>();
            containerRegistry.Register<IWebserviceControlPanelViewCommand, WebserviceControlPanelViewCommand>();


            ////***************WebserviceDownloadFilesView area***************
            containerRegistry.Register<IWebserviceDownloadFileViewCommand, WebserviceDownloadFileViewCommand>();
            containerRegistry.Register<IWebserviceDownloadFileCommand, WebserviceDownloadFileCommand>();
            // Singleton, like the other view models in this section, so the file commands above
            // share one instance.
            containerRegistry.RegisterSingleton<IWebserviceDownloadFileViewModel, WebserviceDownloadFileViewModel>();


            ////***************Proxy Authentication area***************
            containerRegistry.RegisterInstance(new ObservableCollection<string>(), "LMSsoapInfo");
            // Named instance: every resolve of "CategoriesToDownload" gets this same collection,
            // so items added by one consumer are visible to all the others.
            containerRegistry.RegisterInstance(new ObservableCollection<IDbCategory>(), "CategoriesToDownload");
            containerRegistry.Register<IWebserviceProxyAuthenticationViewCommand, ProxyAuthenticationViewCommand>();
            containerRegistry.Register<IWebserviceProxyAuthenticationViewModel, ProxyAuthenticationViewModel>();
            containerRegistry.Register<IWebserviceProxyAuthenticationOkCommand, ProxyAuthenticateOkCommand>();
            containerRegistry.Register<IWebserviceProxyAuthenticationCloseCommand, ProxyAuthenticationCloseCommand>();


            ////***************Other Webservice Views***************
            containerRegistry.Register<IWebserviceWeldaRexStatusViewModel, WebserviceWeldaRexStatusViewModel>();
            containerRegistry.Register<IWebserviceWeldaRexStatusViewModel, WebserviceWeldaRexStatusViewModel>();
            containerRegistry.Register<IWebserviceUpdateStatusViewModel, WebserviceUpdateStatusViewModel>();
            containerRegistry.Register<IWebserviceDownloadFileControlPanelViewCommand, WebserviceDownloadFileControlPanelViewCommand>();
            containerRegistry.Register<IWebserviceDownloadContentViewCommand, WebserviceDownloadContentViewCommand>();
            containerRegistry.Register<IWebserviceDownloadFiles, WebserviceDownloadFiles>();

            ////***************Registering class to the container START***************
            _logger.Log("Get Registry Instance", Category.Debug, Priority.None);
            // Registry and config are needed now because their values seed the SimpleSoap
            // connection and its role token below.
            var quatetroRegistry = ContainerLocator.Container.Resolve<IQuatetroRegistry>();
            _logger.Log("Get QuatetroConfig Instance", Category.Debug, Priority.None);
            var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();

            containerRegistry.Register<IDbParent, DbParent>();
            containerRegistry.Register<IDbCourse, DbCourse>();
            containerRegistry.Register<IDbCategory, DbCategory>();
            containerRegistry.Register<IDbTest, DbTest>();
            containerRegistry.Register<IDbEvaluation, DbEvaluation>();
            containerRegistry.Register<IDbLearningPlans, DbLearningPlans>();
            containerRegistry.RegisterInstance(new ObservableCollection<IDbCourse>(), "CoursesToDownload");


            ////***************Create ISimpleSoap instance***************
            IAlgorithms _alog = ContainerLocator.Container.Resolve<IAlgorithms>();
            var webservice = ContainerLocator.Container.Resolve<IQuatetroConfig>();
            // Config values are read once, here. Convert.ToInt32 returns 0 for a null timeout
            // value and throws FormatException for empty or non-numeric text, which stops module
            // registration. SecurityElement.Escape turns XML-special characters in the location
            // into entities, for example "A&B" becomes "A&amp;B".
            SimpleSoap ws = new SimpleSoap(_logger, webservice)
            {
                Url = quatetroConfig.getConfigValue("//webservices//url"),
                Decoding = "deflate",
                Worksite = System.Security.SecurityElement.Escape(quatetroConfig.getConfigValue("//webservices//location")),
                UserID = quatetroConfig.getConfigValue("//webservices//userid"),
                UploadTimeout = Convert.ToInt32(quatetroConfig.getConfigValue("//webservices//training_records_timeout")),
                DownloadTimeout = Convert.ToInt32(quatetroConfig.getConfigValue("//webservices//database_sync_timeout"))
            };
            ws.WebserviceUrl = ws.Protocol + "://" + ws.Url;
            IAuthenticate _authSerivce = ContainerLocator.Container.Resolve<IAuthenticate>();
            // The stored password is decoded with the authentication service and then passed
            // through getMd5Hash, so the connection keeps only that hashed form and not the
            // decoded text.
            string decodedWebservicePassword = _alog.DecodeRC4Hash(_authSerivce, quatetroConfig.getConfigValue("//webservices//password"));
            ws.Password = _alog.getMd5Hash(decodedWebservicePassword);
            // Machine identity fields are read from the local machine at registration time, not
            // from config.
            ws.MacAddress = ws.GetMACAddress();
            ws.MachineName = Environment.MachineName;
            ws.OperatingSystem = GetRegistry.GetWindowsVersion();
            ws.QuatetroVersion = quatetroRegistry.PlayerVersion;
            // Fixed value, independent of any config entry.
            ws.WebserviceVersion = "6.0";
            ws.Proxy = quatetroConfig.getConfigValue("//webservices//proxy");
            ws.ProxyPort = quatetroConfig.getConfigValue("//webservices//proxy_port");
            ws.ProxyUserID = quatetroConfig.getConfigValue("//webservices//proxy_userid");
            // Unlike the main password, the decoded proxy password is stored without hashing.
            ws.ProxyPassword = _alog.DecodeRC4Hash(_authSerivce, quatetroConfig.getConfigValue("//webservices//proxy_password"));
            // The role token comes from the registry object, so its value is whatever that object
            // holds at the moment this line runs.
            ws.QuatetroRoleToken = quatetroRegistry.ManagerQuatetroToken;
            _logger.Log("Register ISimpleSoap Instance", Category.Debug, Priority.None);
            containerRegistry.RegisterInstance<ISimpleSoap>(ws, "WS");
            // The same connection for the classes that take ISimpleSoap without a name, so proxy
            // credentials and settings refreshes reach them too.
            containerRegistry.RegisterInstance<ISimpleSoap>(ws);


            ////***************Create Services needed for content/course queuing and Background Syncing***************
            containerRegistry.RegisterSingleton<DownloadQueue>();
            // Both interfaces resolve the concrete DownloadQueue singleton, so queueing and
            // automatic updates share one queue. Giving either interface its own singleton type
            // would split it into separate queues.
            containerRegistry.RegisterSingleton<IDownloadQueue>(container => container.Resolve<DownloadQueue>());
            containerRegistry.RegisterSingleton<IAutomaticCourseUpdates>(container => container.Resolve<DownloadQueue>());
            // Dependencies are resolved when IDownloadContentPlayer is resolved, not now. The
            // event aggregator is fetched through ContainerLocator.Current cast to
            // IContainerProvider.
            containerRegistry.Register<IDownloadContentPlayer>(() => new DownloadContentPlayer(
                ContainerLocator.Container.Resolve<IUpdateMetadataService>(),
                ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<IMessages>(),
                ContainerLocator.Container.Resolve<IUnCompressContentPlayer>(),
                ((IContainerProvider)ContainerLocator.Current).Resolve<Prism.Events.IEventAggregator>()
            ));
            // "DBuser", "UserList" and "ManageUserList" are named registrations from elsewhere, so
            // a missing one only shows up as an error when IDownloadUsers is first resolved.
            containerRegistry.Register<IDownloadUsers>(() => new DownloadUsers(
                ContainerLocator.Container.Resolve<ISimpleSoap>("WS"),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroRegistry>(),
                ContainerLocator.Container.Resolve<IDbUser>("DBuser"),
                ContainerLocator.Container.Resolve<ObservableCollection<IDbUser>>("UserList"),
                ContainerLocator.Container.Resolve<ObservableCollection<IDbUser>>("ManageUserList"),
                ContainerLocator.Container.Resolve<INetConnection>()));

            // Receives the same "CoursesToDownload" collection registered above and the shared
            // IAutomaticCourseUpdates queue, so courses it finds are visible to the download views
            // and the queue. The modules register on the UI thread: its context is where the
            // download refills the shared course list.
            var uiContext = System.Threading.SynchronizationContext.Current;
            // Every DownloadCourses instance receives the single uiContext captured above. If
            // registration ran on a thread without a context, Current is null and that null is
            // what gets passed.
            containerRegistry.Register<IDownloadCourses>(() => new DownloadCourses(
                ContainerLocator.Container.Resolve<ILibraryMenu>(),
                ContainerLocator.Container.Resolve<IMessages>(),
                ContainerLocator.Container.Resolve<ISimpleSoap>("WS"),
                ContainerLocator.Container.Resolve<IPlaybookCourseRegistrar>(),
                ContainerLocator.Container.Resolve<ICreatorCourseRegistrar>(),
                ContainerLocator.Container.Resolve<IAlchemyCourseRegistrar>(),
                ContainerLocator.Container.Resolve<IMenuTreeBuilding>("TreeBuilding"),
                ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<IDbParent>(),
                ContainerLocator.Container.Resolve<IDbCourse>(),
                ContainerLocator.Container.Resolve<IDbCategory>(),
                ContainerLocator.Container.Resolve<IDbTest>(),
                ContainerLocator.Container.Resolve<IDbEvaluation>(),
                ContainerLocator.Container.Resolve<IDbLearningPlans>(),
                ContainerLocator.Container.Resolve<IRestParentCourses>(),
                ContainerLocator.Container.Resolve<IRestCourse>(),
                ContainerLocator.Container.Resolve<IRestTest>(),
                ContainerLocator.Container.Resolve<IRestEvaluation>(),
                ContainerLocator.Container.Resolve<IRestLearningPlans>(),
                ContainerLocator.Container.Resolve<IRestWorksite>(),
                ContainerLocator.Container.Resolve<IRestCategory>(),
                ContainerLocator.Container.Resolve<IAuthenticate>(),
                ContainerLocator.Container.Resolve<INetConnection>(),
                ContainerLocator.Container.Resolve<ICourseRepository>(),
                ContainerLocator.Container.Resolve<ObservableCollection<IMenuCourseItem>>("MenuCourseList"),
                ContainerLocator.Container.Resolve<IQuatetroRegistry>(),
                ContainerLocator.Container.Resolve<IAlgorithms>(),
                ContainerLocator.Container.Resolve<ICourseConfigsXML>(),
                ContainerLocator.Container.Resolve<ITestRepository>(),
                ContainerLocator.Container.Resolve<IQuestionRepository>(),
                ContainerLocator.Container.Resolve<IAnswerRepository>(),
                ContainerLocator.Container.Resolve<ITokenManager>(),
                ContainerLocator.Container.Resolve<IAutomaticCourseUpdates>(),
                ContainerLocator.Container.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload"),
                ContainerLocator.Container.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList"),
                ContainerLocator.Container.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList"),
                uiContext));
            // Like the other upload services, it uses the "WS" connection configured above and
            // builds a new instance on each resolve.
            containerRegistry.Register<IUploadUsers>(() => new UploadUsers(ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<ISimpleSoap>("WS"),
                ContainerLocator.Container.Resolve<IAuthenticate>(),
                ContainerLocator.Container.Resolve<IStudentRepository>(),
                ContainerLocator.Container.Resolve<IRestUser>(),
                ContainerLocator.Container.Resolve<INetConnection>(),
                ContainerLocator.Container.Resolve<ITokenManager>()));
            // The analytics service and the token manager are resolved only when an event-log
            // uploader is requested.
            containerRegistry.Register<IUploadEventLogs>(() => new UploadEventLogs(
                ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<ISimpleSoap>("WS"),
                ContainerLocator.Container.Resolve<IAuthenticate>(),
                ContainerLocator.Container.Resolve<IRestEventLog>(),
                ContainerLocator.Container.Resolve<INetConnection>(),
                ContainerLocator.Container.Resolve<IGatherAnalyticsService>(),
                ContainerLocator.Container.Resolve<ITokenManager>()));


            // ITRModel is resolved at each resolve of ITrainingRecordUpload, so its lifetime
            // follows that model's own registration.
            containerRegistry.Register<ITrainingRecordUpload>(() => new TrainingRecordUpload(ContainerLocator.Container.Resolve<ISimpleSoap>("WS"),
                ContainerLocator.Container.Resolve<IQuatetroConfig>(),
                ContainerLocator.Container.Resolve<ICustomLogger>(),
                ContainerLocator.Container.Resolve<IQuatetroRegistry>(),
                ContainerLocator.Container.Resolve<INetConnection>(),
                ContainerLocator.Container.Resolve<ITRModel>()));
            ////***************Registering class to the container END***************
        }
        
        

        /// <summary>
        /// Runs after every module's RegisterTypes, so views resolved here can depend on any
        /// registered service.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            Core.Interface.ICustomLogger _logger = containerProvider.Resolve<ICustomLogger>();
            IRegionViewRegistry registry = containerProvider.Resolve<IRegionViewRegistry>();
            IRegionManager regionManager = containerProvider.Resolve<IRegionManager>();



            // Logged at Issue level while the other steps log at Debug, so it still appears when
            // Debug output is filtered.
            _logger.Log("WebServiceModule.Initialize", Category.Issue, Priority.None);
            //registering Views
            registry.RegisterViewWithRegion("WebserviceRegionName", typeof(WebserviceView));

            // The region checks below make it safe to load this module in a shell that lacks
            // either footer region.
            _logger.Log("Registering Views instances to Unity Container", Category.Debug, Priority.None);
            //Register the WebserviceWeldaRexStatusView to the Footer Region "FooterLmsConnection"
            _logger.Log("Register RegionNames.FooterLmsConnection", Category.Issue, Priority.None);

            //******************WebserviceWeldaRexStatusView related to webservice region************************
            if (regionManager.Regions.ContainsRegionWithName("FooterLmsConnection"))
            {
                // Indexing Regions with a name that does not exist throws, which is why the
                // ContainsRegionWithName check guards this line.
                var region = regionManager.Regions["FooterLmsConnection"];
                // A new view is resolved and added each time this runs, so initializing the module
                // twice would put two views in the footer.
                var item = containerProvider.Resolve<WebserviceWeldaRexStatusView>();
                region.Add(item);
            }

            //******************WebserviceUpdateStatusView related to webservice region************************
            if (regionManager.Regions.ContainsRegionWithName("FooterUpdateStatus"))
            {
                // Same pattern as the connection footer: the view is added only when the shell has
                // defined the "FooterUpdateStatus" region.
                var region = regionManager.Regions["FooterUpdateStatus"];
                var item = containerProvider.Resolve<WebserviceUpdateStatusView>();
                region.Add(item);
            }
            // Logged even when neither footer region existed and no view was added.
            _logger.Log("WebServiceModule Initialize Completed", Category.Issue, Priority.None);
        }
    }
}
