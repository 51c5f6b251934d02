/*
 * Opens the facilitator admin settings in a popup child window, with the content depending on
 * role. An administrator gets the FacilitatorAdminUpdate view placed in the "CPRegionName" region.
 * Anyone else gets the authentication view loaded into the same region, with this command stored
 * on the messages service as the selected command. In both cases the window is initialized first
 * and popped up last.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Facilitator.View;
using System.Windows;
using System.Linq;
using System;


namespace BriraTix.Facilitator.Commands
{
    public class FacilitatorAdminViewCommand : IFacilitatorAdminViewCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public FacilitatorAdminViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            IShowChildWindow showChildWindow = _containerProvider.Resolve<IShowChildWindow>();

            if (_containerProvider.Resolve<IQuatetroRoles>().hasRole(RoleTypes.Administrator))
            {
                // Both branches initialize the window with the same arguments before they touch
                // the region.
                showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow);

                FacilitatorAdminUpdate FacilitatorAdminUpdate = _containerProvider.Resolve<FacilitatorAdminUpdate>();
                IRegion iregion = _regionManager.Regions["CPRegionName"];
                // Only the first existing view is removed, so a region that held at most one view
                // holds just the new view after Add.
                if (iregion.Views.Any())
                { iregion.Remove(iregion.Views.First()); }

                iregion.Add(FacilitatorAdminUpdate);

            }
            else
            {
                showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow);
                // This command is resolved from the container and stored as the selected command
                // before the authentication view is loaded.
                _containerProvider.Resolve<IMessages>().SelectedCommand = _containerProvider.Resolve<IFacilitatorAdminViewCommand>();
                IViewAuthentication viewAuthentication = _containerProvider.Resolve<IViewAuthentication>();
                IRegion iregion = _regionManager.Regions["CPRegionName"];
                viewAuthentication.LoadAuthentication(iregion, _containerProvider, true);
            }

            // The popup is shown with false in both branches, after the region content has been
            // set.
            showChildWindow.PopupChildWindow(false);
        }
    }
}
