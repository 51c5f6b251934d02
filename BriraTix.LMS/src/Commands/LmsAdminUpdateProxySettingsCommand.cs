/*
 * Shows an authentication prompt before proxy settings can be edited. Execute proceeds only when
 * given an LMSProxyUpdateViewModel and when the shared IMessages object already holds a WPF Window
 * as its child window. It then prepares a 200 by 360 single-border child window, has
 * IViewAuthentication load its content into the CPRegionName region, pops the window up, and
 * stores a newly resolved LMSProxyUpdateViewModel as the selected command. Exceptions are logged.
 */
using System;
using BriraTix.Core.Interface;
using BriraTix.LMS.ViewModel;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands
{
    public class LmsAdminUpdateProxySettingsCommand:ILmsAdminUpdateProxySettingsCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private IMessages _msgFile;

        public LmsAdminUpdateProxySettingsCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {

            _containerProvider = containerProvider;
            _regionManager = rvr;
        }

        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;


        public void Execute(object vm)
        {
            try
            {
                _msgFile = _containerProvider.Resolve<IMessages>();
                // The parameter is only type-tested; any other type makes the command a no-op.
                if (!(vm is LMSProxyUpdateViewModel))
                {
                    return;
                }

                if (!(_containerProvider.Resolve<IMessages>().ChildWindow is System.Windows.Window))
                {
                    return;
                }
                IShowChildWindow ShowChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                IViewAuthentication authenticationpopup = _containerProvider.Resolve<IViewAuthentication>();
                ShowChildWindow.InitializeChildWindow(_containerProvider, 200, 360, true, System.Windows.WindowStyle.SingleBorderWindow, null, null);
                IRegion cpRegion = _regionManager.Regions["CPRegionName"];
                _msgFile = _containerProvider.Resolve<IMessages>();
                authenticationpopup.LoadAuthentication(cpRegion,_containerProvider, true);
                ShowChildWindow.PopupChildWindow(false);
                // SelectedCommand is assigned after PopupChildWindow, so the view model is
                // recorded only once the popup call has returned.
                _msgFile.SelectedCommand = _containerProvider.Resolve<LMSProxyUpdateViewModel>();
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
    }
}
