/*
 * Validates and saves the EvviVan settings through EvviVanaveData. Only when that returns true
 * does it call RefreshLmsSettings, clear the first view of the "CPRegionName" region and close the
 * child window. When validation returns false the method returns at once and CloseChildWindow is
 * not called. Exceptions are logged and not rethrown.
 */
using System;
using System.Linq;
using BriraTix.EvviVan.Model;
using BriraTix.Core.Interface;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.EvviVan.Commands
{
    public class AlchemySettingDataSaveCommand : IAlchemySettingDataSaveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages MsgFile;

        public AlchemySettingDataSaveCommand(IContainerProvider containerProvider,IRegionManager rvr,IMessages messages,ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            MsgFile = messages;
            _customLogger = customLogger;
        }
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var sisAuthentication = _containerProvider.Resolve<IAuthenticate>();
            var sisRegistry = _containerProvider.Resolve<IQuatetroRegistry>();
            try
            {
                var objData= new EvviVanaveData();
                // vm is passed on untyped, and EvviVanaveDataValues does its own cast to
                // EvviVanViewModel.
                var isSavedDataValid=objData.EvviVanaveDataValues(sisRegistry,vm, MsgFile, sisConfig, sisAuthentication);
                if (!isSavedDataValid) return;
                    var lmsSettingsData=new LmsAdminRefreshSimpleSoap(); 
                    lmsSettingsData.RefreshLmsSettings(_containerProvider);
                    // Checking for the region first stops a missing region from throwing, so the
                    // close below is still reached.
                    if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                    {
                        var region = _regionManager.Regions["CPRegionName"];
                        if (region.Views.Any())
                        {
                            region.Remove(region.Views.First());
                        }
                    }

                    // The close is not in a finally block, so an exception thrown by the refresh
                    // or the region steps skips CloseChildWindow.
                    IShowChildWindow showWindow = _containerProvider.Resolve<IShowChildWindow>();
                    showWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);

            }
        }
    }
}
