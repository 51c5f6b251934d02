/*
 * Registers the course configuration services with the Prism container, then runs course
 * registration straight away. Three named ObservableCollection instances hold built-in, creator
 * and playbook course configs. Each registrar factory resolves its list by name, so anything
 * resolving the same name sees the same collection. The repository supplies every course ID, and
 * the playbook, creator and built-in registrars then run in that order on the same IDs, each
 * filling its own list.
 */
using System.Collections.ObjectModel;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Core.Infrastructure;
using BriraTix.CourseConfig.Helpers;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using BriraTix.Core.Interface;
using BriraTix.CourseConfig.Services;
using BriraTix.CourseConfig.Model;

namespace BriraTix.CourseConfig.Module
{
    [Prism.Modularity.Module(ModuleName = "CourseConfigModule")]
    [ViewSortHint("01")]
    public class CourseConfigModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            //common
            containerRegistry.RegisterInstance(new ObservableCollection<Icourse_config>(), "BuiltInCourseList");
            containerRegistry.RegisterInstance(new ObservableCollection<Icourse_config>(), "CreatorCourseList");
            containerRegistry.RegisterInstance(new ObservableCollection<Icourse_config>(), "PlaybookCourseList");

            // Register with a factory is transient: each Resolve runs this lambda again. The
            // creator and built-in registrars therefore each get their own CourseConfigsXML, built
            // from dependencies fetched through ContainerLocator.
            containerRegistry.Register<ICourseConfigsXML>(() =>
            {
                var customLogger = ContainerLocator.Container.Resolve<ICustomLogger>();
                var quatetroRegistry = ContainerLocator.Container.Resolve<IQuatetroRegistry>();
                var postDownloadBuiltInConfigFilters = ContainerLocator.Container.Resolve<IPostDownloadBuiltInConfigFilters>();
                var eventAggregator = ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>();
                return new CourseConfigsXML(customLogger, quatetroRegistry, postDownloadBuiltInConfigFilters, eventAggregator);
            });

            containerRegistry.Register<IPostDownloadBuiltInConfigFilters, PostDownloadBuiltInConfigFilters>();
            
            // Each resolve creates a new SqliteConnectionProvider with the connection string of a
            // newly built DynamicDatabaseConnection.
            containerRegistry.Register<IDatabaseConnectionProvider>(() =>
            {
                return new SqliteConnectionProvider(new DynamicDatabaseConnection().ConnectionString);
            });
            containerRegistry.Register<ICourseRepository, CourseRepository>();
               
            containerRegistry.Register<IPlaybookCourseRegistrar>(() =>
             {
                 var quatetroRegistrar = ContainerLocator.Container.Resolve<IQuatetroRegistry>();
                 var courseRepository = ContainerLocator.Container.Resolve<ICourseRepository>();
                 var customLogger = ContainerLocator.Container.Resolve<ICustomLogger>();
                 // Resolved by name so the registrar fills the shared playbook list registered
                 // above.
                 var playbookCourseList = ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>>("PlaybookCourseList");
                 var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();
                 return new PlaybookCourseRegistrar(quatetroRegistrar, courseRepository, customLogger, playbookCourseList, quatetroConfig);
             });

            containerRegistry.Register<ICreatorCourseRegistrar>(() =>
            {
                var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();
                var quatetroRegistrar = ContainerLocator.Container.Resolve<IQuatetroRegistry>();
                var courseRepository = ContainerLocator.Container.Resolve<ICourseRepository>();
                var courseConfigsXml = ContainerLocator.Container.Resolve<ICourseConfigsXML>();
                var customLogger = ContainerLocator.Container.Resolve<ICustomLogger>();
                var creatorCourseList = ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>>("CreatorCourseList");
                return new CreatorCourseRegistrar(quatetroConfig, quatetroRegistrar, courseRepository, courseConfigsXml, customLogger, creatorCourseList);
            });

            containerRegistry.Register<IAlchemyCourseRegistrar>(() =>
            {
                var courseConfigsXml = ContainerLocator.Container.Resolve<ICourseConfigsXML>();
                var builtInCourseList = ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>>("BuiltInCourseList");
                return new AlchemyCourseRegistrar(courseConfigsXml, builtInCourseList);
            });

            containerRegistry.RegisterInstance(new ObservableCollection<IDbCourse>(), "CoursesToDownload");

            // Resolving here, inside RegisterTypes, builds the repository and the registrars
            // immediately. Everything they pull from the container (IQuatetroRegistry,
            // IQuatetroConfig, ICustomLogger and the rest) must already be registered when this
            // module registers.
            var allCourseIds = ContainerLocator.Container.Resolve<ICourseRepository>().GetAllCourseIds();

            // The same ID set is handed to all three registrars, and each one returns at once if
            // it is null.
            ContainerLocator.Container.Resolve<IPlaybookCourseRegistrar>()
                .UpdateCourseRegistrations(allCourseIds);
            ContainerLocator.Container.Resolve<ICreatorCourseRegistrar>()
                .UpdateCourseRegistrations(allCourseIds);
            ContainerLocator.Container.Resolve<IAlchemyCourseRegistrar>()
                .UpdateCourseRegistrations(allCourseIds);
        }

        /// <summary>
        /// Left empty because all registration and list filling already happen in RegisterTypes.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
