/*
 * Registers the user module's view models, commands, data services and shared named collections
 * with the Prism container, then maps its views to regions. RegisterTypes does more than register
 * types: it reads configuration, loads users and groups from the database, builds the group tree
 * and may enroll a facilitator, all while the module is still registering. Components share state
 * through named instances such as "UserList", "GroupList" and "GroupTreeList", which later
 * resolvers receive by name. OnInitialized runs after registration and only links view types to
 * region names.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using BriraTix.User.Commands;
using BriraTix.User.Model;
using BriraTix.User.View;
using BriraTix.User.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System.Collections.ObjectModel;

using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;

namespace BriraTix.User.Module;


    public class UserModule : IModule
    {
      
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // View models are registered as singletons, so every view or command that resolves one
            // of these interfaces gets the same instance and shares its state.
            containerRegistry.RegisterSingleton<IUserViewModel, UserViewModel>();
            containerRegistry.RegisterSingleton<IManageUserViewModel, ManageUserViewModel>();
            containerRegistry.RegisterSingleton<IManageSaveGroupViewModel, ManageSaveGroupViewModel>();
            containerRegistry.RegisterSingleton<IEditGroupViewModel, EditGroupViewModel>();
            containerRegistry.RegisterSingleton<IEnrollUserViewModel, EnrollUserViewModel>();
            containerRegistry.RegisterSingleton<INewUserViewModel, NewUserViewModel>();
            containerRegistry.RegisterSingleton<ISaveGroupViewModel, SaveGroupViewModel>();
            containerRegistry.RegisterSingleton<IRestoreRemoteGroupViewModel, RestoreRemoteGroupViewModel>();

            //Commands
            containerRegistry.Register<INewUserViewCommand, NewUserViewCommand>();
            // These and all the commands below use Register rather than RegisterSingleton, so
            // Prism creates a new command instance on each resolve.
            containerRegistry.Register<ISelfServiceNewUserViewCommand, SelfServiceNewUserViewCommand>();
            containerRegistry.Register<INewUserCommand, NewUserCommand>();
            containerRegistry.Register<IManageGroupCommand, ManageGroupCommand>();
            containerRegistry.Register<ICloseManageGroupCommand, CloseManageGroupCommand>();
            containerRegistry.Register<IManageRemoveEnrolledUserCommand, ManageRemoveEnrolledUserCommand>();
            containerRegistry.Register<IManageEnrollUserCommand, ManageEnrollUserCommand>();
            containerRegistry.Register<IManageGroupCheckboxCommand, ManageGroupCheckboxCommand>();
            containerRegistry.Register<IManageSaveGroupViewCommand, ManageSaveGroupViewCommand>();
            containerRegistry.Register<IClosePopupViewsCommand, ClosePopupViewsCommand>();
            containerRegistry.Register<IBadgeRegistrationViewCommand, BadgeRegistrationViewCommand>();
            containerRegistry.Register<ICloseBadgeRegistrationViewCommand, CloseBadgeRegistrationViewCommand>();
            containerRegistry.Register<IFacilitatorViewCommand, FacilitatorViewCommand>();
            containerRegistry.Register<IEnrollFacilitatorCommand, EnrollFacilitatorCommand>();

            //CommandsUser
            containerRegistry.Register<IViewUserCommand, ViewUserCommand>();
            containerRegistry.Register<ICloseViewUserCommand, CloseViewUserCommand>();
            containerRegistry.Register<ICloseNewUserViewCommand, CloseNewUserViewCommand>();
            containerRegistry.Register<IRemoveEnrolledUserCommand, RemoveEnrolledUserCommand>();
            containerRegistry.Register<IEnrollUserCommand, EnrollUserCommand>();
            containerRegistry.Register<IEnrollMouseUserCommand, EnrollMouseUserCommand>();

            //CommandsRestore
            containerRegistry.Register<ISaveGroupCommand, SaveGroupCommand>();
            containerRegistry.Register<IManageSaveGroupCommand, ManageSaveGroupCommand>();
            containerRegistry.Register<ISaveGroupViewCommand, SaveGroupViewCommand>();
            containerRegistry.Register<IRemoveGroupCommand, RemoveGroupCommand>();
            containerRegistry.Register<ICopyGroupCommand, CopyGroupCommand>();
            containerRegistry.Register<ICopyGroupViewCommand, CopyGroupViewCommand>();
            containerRegistry.Register<IRenameGroupCommand, RenameGroupCommand>();
            containerRegistry.Register<IRenameGroupViewCommand, RenameGroupViewCommand>();
            containerRegistry.Register<IRestoreLastGroupCommand, RestoreLastGroupCommand>();
            containerRegistry.Register<IRestoreRemoteGroupViewCommand, RestoreRemoteGroupViewCommand>();

            //CommandsRestoreRemote
            containerRegistry.Register<IEnrollRemoteGroupUserCommand, EnrollRemoteGroupUserCommand>();
            containerRegistry.Register<ICloseRestoreRemoteGroupViewCommand, CloseRestoreRemoteGroupViewCommand>();
            containerRegistry.Register<IRemoveGroupFilterCommand, RemoveGroupFilterCommand>();

            // Resolving here requires IQuatetroConfig, IAppState and ICustomLogger to be registered
            // before this module's RegisterTypes runs.
            var quatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig>();

            var appState = ContainerLocator.Container.Resolve<IAppState>();
            // PlayMode is copied from configuration once, at registration, so later configuration
            // changes do not reach the app state.
            appState.PlayMode = quatetroConfig.getConfigValue("//training_module//play_mode");
            // The factory runs on each resolve, creating a new SqliteConnectionProvider and
            // reading DBConnectionString_OS from the captured config at that moment.
            containerRegistry.Register<IDatabaseConnectionProvider>(() => new SqliteConnectionProvider(quatetroConfig.DBConnectionString_OS));
            containerRegistry.Register<IDapperWrapper, DapperWrapper>();

            // The feature flag is read once, so which encryption service the repositories get is
            // fixed for the whole session.
            if (FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
            {
                containerRegistry.Register<IDataEncryptionService, DataEncryptionService>();
            }
            else
            {
                containerRegistry.Register<IDataEncryptionService, DisabledDataEncryptionService>();
            }
            containerRegistry.Register<IStudentRepository, StudentRepository>();
            containerRegistry.Register<IFacilitatorRepository, FacilitatorRepository>();

            //LOAD DATABASE USERS
            containerRegistry.RegisterInstance<IDbUser>(new DbUser(ContainerLocator.Container.Resolve<IFacilitatorRepository>(), ContainerLocator.Container.Resolve<IStudentRepository>()), "DBuser");
            // The resolve calls from here on depend on the registrations above already being
            // visible through ContainerLocator.Container. This logger serves every try/catch
            // below, so a failed database read is logged and registration goes on.
            var  logger = ContainerLocator.Container.Resolve<ICustomLogger>();
            #region UserGroup
            ObservableCollection<IDbUser> itemSource;
            try
            {
                // If loading fails, an empty collection is registered instead, so views bound to
                // "UserList" still get a valid, empty list.
                itemSource = ContainerLocator.Container.Resolve<IDbUser>("DBuser")
                    .GetUsersFromDB();
            }
            catch (Exception exc)
            {
                itemSource = new ObservableCollection<IDbUser>();
                logger.LogException(exc);
            }

            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(itemSource, "UserList");
            // The sort is added to the collection's default view, so every binding that uses that
            // default view shows users ordered by LastName.
            CollectionViewSource.GetDefaultView(ContainerLocator.Container.Resolve<ObservableCollection<IDbUser>>("UserList"))
              .SortDescriptions
              .Add(new SortDescription("LastName", ListSortDirection.Ascending));

            #endregion
            #region Restore
            // Both lists start empty and are registered as instances, so every component that
            // resolves either name works on the same collection.
            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(new ObservableCollection<IDbUser>(), "UsersEnrolledList");
            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(new ObservableCollection<IDbUser>(), "RestoreRemoteGroupList");

            #endregion
            #region SaveGroup
            //Load GroupList
            var groupList = new GroupList(ContainerLocator.Container.Resolve<IUserGroupRepository>());
            // A failed LoadGroups is only logged; the GroupList object is still registered below,
            // with whatever groups it holds.
            try
            {
                groupList.LoadGroups();
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

            containerRegistry.RegisterInstance<IGroupList>(groupList, "GroupList");

            containerRegistry.RegisterInstance<IUserTreeBuilding>(new UserTreeBuilding(logger), "UserTreeBuilding");

            // Shared, initially empty collection of selected users, resolved by name wherever the
            // current selection is needed.
            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(new ObservableCollection<IDbUser>(), "SelectedItems");

            //Build group dropdown list
            IEnumerable<string> groupNames = (from p in (ObservableCollection<IDbGroup>)(object)ContainerLocator.Container.Resolve<IGroupList>("GroupList") group p by p.GroupName into Groups select Groups.FirstOrDefault()?.GroupName);
            // The query groups entries by GroupName and keeps one name per group, in order of
            // first appearance; for example, groups named A, B, A give the dropdown A, B. The cast
            // through object throws if GroupList is not an ObservableCollection<IDbGroup>.
            containerRegistry.RegisterInstance<ObservableCollection<string>>(ObservableCollectionHelper.ToObservableCollection(groupNames), "ComboGroupList");

            #endregion

            #region ManageGroup
            ObservableCollection<IDbUser> itemSourceManage;
            try
            {
                // A second GetUsersFromDB call supplies the Manage screens, with the same
                // empty-collection fallback as "UserList".
                itemSourceManage = ContainerLocator.Container.Resolve<IDbUser>("DBuser")
                    .GetUsersFromDB();
            }
            catch (Exception exc)
            {
                itemSourceManage = new ObservableCollection<IDbUser>();
                logger.LogException(exc);
            }
            


            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(itemSourceManage, "ManageUserList");
            // Same LastName sort as for "UserList", applied to this collection's own default view.
            CollectionViewSource.GetDefaultView(ContainerLocator.Container.Resolve<ObservableCollection<IDbUser>>("ManageUserList"))
              .SortDescriptions
              .Add(new SortDescription("LastName", ListSortDirection.Ascending));

            containerRegistry.RegisterInstance<ObservableCollection<IDbUser>>(new ObservableCollection<IDbUser>(), "ManageUsersEnrolledList");


            // With "as", list is null if GroupList is not an ObservableCollection<IDbGroup>, and
            // that null goes straight into CreateGroupTreeCollection.
            var list = ContainerLocator.Container.Resolve<IGroupList>("GroupList") as ObservableCollection<IDbGroup>;
            var users = ContainerLocator.Container.Resolve <ObservableCollection<IDbUser>>("ManageUserList");
            // The tree is built once here from the groups loaded above and the "ManageUserList"
            // users, then registered as "GroupTreeList".
            var itemSourceGroup = ContainerLocator.Container.Resolve<IUserTreeBuilding>("UserTreeBuilding").CreateGroupTreeCollection(list, users);
            
            containerRegistry.RegisterInstance<ObservableCollection<IUserTreeItem>>(itemSourceGroup, "GroupTreeList");
            #endregion
            containerRegistry.RegisterInstance<IEnrollTimer>(new EnrollTimer());
            // Registered as a named boxed bool. A resolver receives the value false, and changing
            // its own copy does not change the registered instance.
            containerRegistry.RegisterInstance<bool>(false, "ReturnToManageUsersAfterSavingGroup");


            //If Self Registration is enabled and requires a Facilitator, the Facilitator is set automatically
            if (ContainerLocator.Container.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode")
                                                                   .Equals("yes", StringComparison.InvariantCultureIgnoreCase)
                && ContainerLocator.Container.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_require_facilitator")
                                                                      .Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                // Both settings must equal "yes", ignoring case. Any other value, including an
                // empty string, skips this block.
                IDbUser tempFacilitator = ContainerLocator.Container.Resolve<IDbUser>("DBuser").GetFacilitatorFromDB();
                if (tempFacilitator != null)
                {
                    // The command runs during RegisterTypes, before OnInitialized, so the
                    // facilitator is enrolled before any view is registered. If no facilitator is
                    // found, nothing is enrolled.
                    ContainerLocator.Container.Resolve<IEnrollFacilitatorCommand>().Execute(tempFacilitator);
                }
            }
            
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // RegisterViewWithRegion only records which view type belongs to which region name;
            // each view is created when its region appears.
            var regionManager = containerProvider.Resolve<IRegionViewRegistry>();

            //UserView
            regionManager.RegisterViewWithRegion("EnrolledUserInfo-PresentionRegion", typeof(EnrolledUsersInfoView));
            // EnrolledUsersView, UserMidView and EnrolledUsersInfoView are each registered for
            // both a Player and a User region, so each of those regions gets its own instance of
            // the view.
            regionManager.RegisterViewWithRegion("EnrolledUser-PlayerRegion", typeof(EnrolledUsersView));
            regionManager.RegisterViewWithRegion("UserMid-PlayerRegion", typeof(UserMidView));

            // UserView fills the main content region, while the Manage regions get separate Manage
            // views.
            regionManager.RegisterViewWithRegion("MainContentRegionName", typeof(UserView));
            regionManager.RegisterViewWithRegion("UserMid-UserRegion", typeof(UserMidView));
            regionManager.RegisterViewWithRegion("EnrolledUserInfo-UserRegion", typeof(EnrolledUsersInfoView));
            regionManager.RegisterViewWithRegion("EnrolledUserInfo-ManageRegion", typeof(ManageEnrolledUsersInfoView));

            regionManager.RegisterViewWithRegion("EnrolledUser-UserRegion", typeof(EnrolledUsersView));
            regionManager.RegisterViewWithRegion("EnrolledUser-ManageRegion", typeof(ManageEnrolledUsersView));

           
            // EnrollUserView is mapped to the region named "Popup".
            regionManager.RegisterViewWithRegion("Popup", typeof(EnrollUserView));

        }
    }
