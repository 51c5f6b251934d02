/*
 * Registers the mode views and view models with Prism, builds one configured SOAP web-service
 * client, and on initialization shows either the kiosk or the GBT view in the shell region.
 * RegisterTypes resolves IAlgorithms, IQuatetroConfig, IQuatetroRegistry, IAuthenticate,
 * ICustomLogger and IFacilitatorRepository from the container while registration is still under
 * way, so modules that register them must load first. The client is built once and registered
 * through a factory that returns that same object, so every resolve of ISimpleSoap shares it.
 */
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Modes.Model;
using BriraTix.Modes.View;
using BriraTix.Modes.ViewModel;
using BriraTix.User.Commands;
using BriraTix.User.Model;
using BriraTix.Zip;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Infrastructure;
using BriraTix.Webservice.Services;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Collections.ObjectModel;
using System.Security;
using Prism.Regions;

namespace BriraTix.Modes.Module
{
    [Prism.Modularity.Module(ModuleName = "ModesModule")]
    [ViewSortHint("04")]
    public class ModesModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IKioskViewModel, KioskViewModel>();
            containerRegistry.RegisterSingleton<IGBTViewModel, GbtViewModel>();
            // Views are registered as object under names that navigation resolves, so "Kiosk" and
            // "GBT" must match the URIs requested in OnInitialized.
            containerRegistry.Register<object, View.Kiosk>("Kiosk");
            containerRegistry.Register<object, GBT>("GBT");
            containerRegistry.Register<object, KioskSyncView>("KioskSyncView");
            containerRegistry.Register<ISelfServiceNewUserViewCommand, SelfServiceNewUserViewCommand>();
            containerRegistry.Register<IShowLanguageListViewModel, ShowLanguageListViewModel>();
            
            var tempAlgorithm = ContainerLocator.Container.Resolve<IAlgorithms>();
            var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();
            var quatetroRegistry = ContainerLocator.Container.Resolve<IQuatetroRegistry>();
            var authenticate = ContainerLocator.Container.Resolve<IAuthenticate>();
            var tempSimpleSoap =
                new SimpleSoap(ContainerLocator.Container.Resolve<ICustomLogger>(),
                    ContainerLocator.Container.Resolve<IQuatetroConfig>())
                {
                    Url = quatetroConfig.getConfigValue(@"//webservices//url"),
                    Decoding = "deflate",
                    Worksite = SecurityElement.Escape(quatetroConfig.getConfigValue(@"//webservices//location")),
                    UserID = quatetroConfig.getConfigValue(@"//webservices//userid"),
                    UploadTimeout =
                        Convert.ToInt32(quatetroConfig.getConfigValue(@"//webservices//training_records_timeout")),
                    DownloadTimeout =
                        Convert.ToInt32(quatetroConfig.getConfigValue(@"//webservices//database_sync_timeout"))
                };

            tempSimpleSoap.WebserviceUrl = tempSimpleSoap.Protocol + "://" + tempSimpleSoap.Url;
            // The stored password goes through DecodeRC4Hash with the authenticate object, and the
            // client receives only the getMd5Hash of that result, not the decoded text.
            var tempPassword = tempAlgorithm.DecodeRC4Hash(authenticate, quatetroConfig.getConfigValue(@"//webservices//password"));
            tempSimpleSoap.Password = tempAlgorithm.getMd5Hash(tempPassword);
            tempSimpleSoap.MacAddress = tempSimpleSoap.GetMACAddress();
            tempSimpleSoap.MachineName = Environment.MachineName;
            tempSimpleSoap.OperatingSystem = GetRegistry.GetWindowsVersion();
            tempSimpleSoap.QuatetroVersion = quatetroRegistry.PlayerVersion;
            tempSimpleSoap.WebserviceVersion = "6.0";
            tempSimpleSoap.Proxy = quatetroConfig.getConfigValue(@"//webservices//proxy");
            tempSimpleSoap.ProxyPort = quatetroConfig.getConfigValue(@"//webservices//proxy_port");
            tempSimpleSoap.ProxyUserID = quatetroConfig.getConfigValue(@"//webservices//proxy_userid");
            // Unlike the main password, the proxy password is only decoded and is not hashed.
            tempSimpleSoap.ProxyPassword =
                tempAlgorithm.DecodeRC4Hash(authenticate, quatetroConfig.getConfigValue(@"//webservices//proxy_password"));

            tempSimpleSoap.QuatetroRoleToken = quatetroRegistry.ManagerQuatetroToken;

            containerRegistry.Register<IStudentRepository, StudentRepository>();
            containerRegistry.Register<IUncompressAlchemyCourse, UncompressAlchemyCourse>();
            containerRegistry.Register<INetConnection, NetConnection>();
            containerRegistry.Register<ICourseDownloadSettingsViewModel, CourseDownloadSettingsViewModel>();

            var tempStudentRepository = ContainerLocator.Container.Resolve<IStudentRepository>();
            // The student repository is resolved once here, so this named "DBuser" instance keeps
            // that one repository even though IStudentRepository itself is registered as
            // transient.
            containerRegistry.RegisterInstance(typeof(IDbUser), new DbUser(ContainerLocator.Container.Resolve<IFacilitatorRepository>(), tempStudentRepository), "DBuser");

            // "UserList" and "ManageUserList" are the user module's, which loads before this one: its
            // group tree and sorted view are built on those instances, so they are not replaced here.

            containerRegistry.RegisterSingleton<ISimpleSoap>(() => tempSimpleSoap);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<IRegionManager>();

            var settings = containerProvider.Resolve<IQuatetroConfig>();
            // The comparison ignores case, so "YES" selects the kiosk, while "no", an empty value
            // or any other text falls through to GBT.
            bool selfServiceMode = settings.getConfigValue(@"//training_module//selfservice_mode").Equals("yes",
                StringComparison.InvariantCultureIgnoreCase);

            if (selfServiceMode)
            {
                regionManager.RequestNavigate("ShellRegion", new Uri("Kiosk", UriKind.Relative));
            }
            else
            {
                regionManager.RequestNavigate("ShellRegion", new Uri("GBT", UriKind.Relative));
            }
        }
    }
}
