/*
 * Saves the admin update settings and closes the dialog on success. Execute hands the view model
 * and services to LmsAdminSaveData.SaveData. When that returns true, the LMS settings are
 * refreshed through LmsAdminRefreshSimpleSoap, the first view in CPRegionName is removed, and the
 * child window is closed; a false result leaves the dialog open. On an exception the error is
 * logged, and if the parameter is an LmsAdminUpdateViewModel its Message shows the
 * CouldNotSaveSuccessfully text.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.LMS.Model;
using BriraTix.LMS.ViewModel;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands
{
    public class LmsAdminUpdateSaveCommand : ILmsAdminUpdateSaveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// IMessages and the logger are resolved once here and reused by every Execute call.
        /// </summary>
        public LmsAdminUpdateSaveCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig =  _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

            public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;


        public void Execute(object vm)
        {
            // These resolutions sit outside the try block, so a failure here reaches the caller
            // instead of being logged.
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var authentication = _containerProvider.Resolve<IAuthenticate>();
            
            try
            { 
                //call save files
                LmsAdminSaveData saveAdminSettings = new LmsAdminSaveData();
               bool success = saveAdminSettings.SaveData(vm, _msgCofig, sisConfig, authentication, _customLogger);
                LmsAdminRefreshSimpleSoap lmsAdminWebService = new LmsAdminRefreshSimpleSoap();

                if (success)
                {
                    // Refreshing comes before closing; if the refresh throws, the catch runs and
                    // the dialog stays open showing the error message.
                    lmsAdminWebService.RefreshLmsSettings(_containerProvider);
                    if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                    {
                        IRegion region = _regionManager.Regions["CPRegionName"];
                        if (region.Views.Any())
                            region.Remove(region.Views.First());

                    }
                    _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                if (vm is LmsAdminUpdateViewModel vmdata)
                {
                    vmdata.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
      }
     } 
    }
