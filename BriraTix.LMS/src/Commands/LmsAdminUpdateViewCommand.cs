/*
 * Shows the LMS admin update view in the shared child window, using single-border style and the
 * size arguments 0 and 0. Execute replaces the first view in CPRegionName with a
 * container-resolved LMSAdminUpdate and stores a resolved ILmsAdminUpdateViewCommand as the
 * selected command on IMessages. It then pops the window up, and any exception is logged.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.LMS.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands
{
    public class LmsAdminUpdateViewCommand : ILmsAdminUpdateViewCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private IMessages _msgFile;
        public LmsAdminUpdateViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgFile = containerProvider.Resolve<IMessages>();
        }

        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;


        public void Execute(object param)
        {
            try
            {
                IShowChildWindow showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                IMessages msgFile = _containerProvider.Resolve<IMessages>();
                
                showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, System.Windows.WindowStyle.SingleBorderWindow, null, null);

                // The region name is not checked first here, so a missing region throws and is
                // logged before any view is added or the window shown.
                IRegion cpRegion= _regionManager.Regions["CPRegionName"];
                LMSAdminUpdate lmsAdminView = _containerProvider.Resolve<LMSAdminUpdate>();
                
                // Removing the first view lets the admin view replace what the region showed; only
                // one view is removed.
                if (cpRegion.Views.Any())
                    cpRegion.Remove(cpRegion.Views.First());

                
                cpRegion.Add(lmsAdminView);
                msgFile.SelectedCommand = _containerProvider.Resolve<ILmsAdminUpdateViewCommand>();
                
                showChildWindow.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
    }
}
