/*
 * Closes the facilitator child window and can then return to self-service settings. It clears
 * Advanced on the messages object, removes the first view from "CPRegionName" if the region
 * exists, and closes the window. It then reads the shared app state flag. When the flag is set, it
 * clears the flag and runs the self-service settings view command, so each time the flag is set
 * the return happens once.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;

namespace BriraTix.Authentication.Commands
{
    public class SingleUserFacilitatorCloseCommand : ISingleUserFacilitatorCloseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public SingleUserFacilitatorCloseCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                _containerProvider.Resolve<IMessages>().Advanced = String.Empty;
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion región = _regionManager.Regions["CPRegionName"];
                    // To avoid duplicates we will remove existing content
                    if (región.Views.Any())
                    {
                        región.Remove(región.Views.First());
                    }
                }
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
                IAppState state = _containerProvider.Resolve<IAppState>();
                // When the flag is false the command ends here, with the window already closed.
                if (!state.ReturnToSelfServiceSettingsAfterSelectFacilitator)
                {
                    return;
                }
                // The flag is reset before the settings command runs, so it is already false even
                // if that command throws; the catch below logs the error.
                state.ReturnToSelfServiceSettingsAfterSelectFacilitator = false;
                _containerProvider.Resolve<ISelfServiceSettingsViewCommand>().Execute(null);
            }
            catch(Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
