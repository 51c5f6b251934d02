/*
 * Reuses the SaveGroupCommand save flow for the manage-users screen by overriding the
 * enrolled-user and user list properties with the manage view model's collections. When the base
 * class calls AddGroup, the new group is stored with the manage enrolled users, added to the combo
 * list and inserted into the user view model's group tree. The manage view model is then reset.
 */
using System.Collections.ObjectModel;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class ManageSaveGroupCommand : SaveGroupCommand, IManageSaveGroupCommand
    {
        private readonly IManageUserViewModel _muvm;

        protected override ObservableCollection<IDbUser> UsersEnrolledList
        {
            get
            {
                return _muvm.ManageEnrolledUsers;
            }
        }

        protected override ObservableCollection<IDbUser> ManageUserList
        {
            get
            {
                return _muvm.Users;
            }
        }

        public ManageSaveGroupCommand(IContainerProvider containerProvider,
            IUserViewModel userviewmodel,
            IManageUserViewModel muvm,
            IManageSaveGroupViewModel  viewModel,
            IMessages msgFile,
            ICustomLogger customLogger,
            IWPFMessageBoxShowCore messageBox)
            : base(containerProvider, userviewmodel, msgFile, customLogger, viewModel, messageBox)
        {
            _muvm = muvm;
        }

        protected override void AddGroup(int insertSpot, string newGroupName, IUserTreeItem newGroupTree)
        {
            GroupList.AddGroup(newGroupName, UsersEnrolledList);
            ComboGroupList.Add(newGroupName);
            _userViewModel.RaiseGroupList();

            // insertSpot is supplied by the base class, and the new tree item is placed at that
            // position in Groups.
            _userViewModel.Groups.Insert(insertSpot, newGroupTree);

            // Cleanup runs last, after GroupList has already been given UsersEnrolledList.
            _muvm.ManageUserCleanup();
        }
    }
}
