/*
 * Opens the proxy update view in a borderless 200 by 360 child window. It prepares the shared
 * child window, adds a container-resolved LMSProxyUpdateView to the region named CPRegionName, and
 * records the proxy control panel command as the selected command on the shared IMessages object.
 * Only then does it pop the window up. Any exception along the way is logged, and the command
 * otherwise does nothing.
 */
using System;
using BriraTix.Core.Interface;
using BriraTix.LMS.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands
{
    public class LMSProxyUpdateViewCommand : ILMSProxyUpdateViewCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public LMSProxyUpdateViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
                IShowChildWindow showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                IMessages msgFile = _containerProvider.Resolve<IMessages>();
                
                showChildWindow.InitializeChildWindow(_containerProvider, 200, 360, true, System.Windows.WindowStyle.None, null, null);

                // The region indexer throws when no region of this name is registered; the catch
                // logs it and PopupChildWindow is never reached.
                IRegion cpRegion= _regionManager.Regions["CPRegionName"];
                LMSProxyUpdateView lmsProxyUpdateView= _containerProvider.Resolve<LMSProxyUpdateView>();

                cpRegion.Add(lmsProxyUpdateView);
                msgFile.SelectedCommand = _containerProvider.Resolve<ILmsProxyUpdateViewControlPanelCommand>();

                showChildWindow.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
    }
}
