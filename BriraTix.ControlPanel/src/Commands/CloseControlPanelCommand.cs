/*
 * Closes the control panel by removing the first view from the region named CPRegionName when that
 * region exists, then asking the container-resolved child-window service to close its window.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System.Linq;
using System.Windows.Input;

namespace BriraTix.ControlPanel.Commands
{
    public class CloseControlPanelCommand : ICloseControlPanelCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        public CloseControlPanelCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            // Resolved once here so the catch block in Execute can log without resolving again.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        public bool CanExecute(object user)
        {
            // Execution is never disabled, whatever the parameter.
            return true;
        }
        public event System.EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    // Only the first view is removed; an empty region is left as is and the window
                    // is still closed.
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                }
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (System.Exception ex)
            {
                // Failures in removal or closing are logged and swallowed, so callers see no
                // exception.
                _customLogger.LogExceptionMessage(ex);
            }

        }
    }
}
