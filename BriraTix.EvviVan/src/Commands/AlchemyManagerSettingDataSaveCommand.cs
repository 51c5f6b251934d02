/*
 * Saves the LMS admin worksite from AlchemyManagerSettingsViewModel into the configuration, then
 * calls RefreshLmsSettings, starts the download queue if it is not running, and removes the first
 * view from the "CPRegionName" region. The child window is closed in the finally block, so
 * CloseChildWindow runs whether the steps succeed, return early or throw. Exceptions are logged
 * and not rethrown.
 */
using System;
using System.Linq;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.EvviVan.Commands
{
    public class AlchemyManagerSettingDataSaveCommand : IAlchemyManagerSettingDataSaveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages MsgFile;


        public AlchemyManagerSettingDataSaveCommand(IContainerProvider containerProvider, IRegionManager rvr, IMessages messages, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            MsgFile = messages;
            _customLogger = customLogger;

        }
        /// <summary>
        /// Returns true for any parameter, so this command never reports itself as unavailable.
        /// </summary>
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var sisAuthentication = _containerProvider.Resolve<IAuthenticate>();
            try
            {
                // If vm is not an AlchemyManagerSettingsViewModel, the cast gives null and the
                // null-conditional yields null. The IsNullOrEmpty check then skips the update, and
                // an empty worksite also leaves the stored location as it was.
                string strLMSAdminWorksite = (vm as AlchemyManagerSettingsViewModel)?.LMSAdminWorkSite;
                if (!string.IsNullOrEmpty(strLMSAdminWorksite))
                {
                    sisConfig.UpdateConfigValue("//webservices//location", strLMSAdminWorksite);
                }

                var courseData=new LmsAdminRefreshSimpleSoap();
                courseData.RefreshLmsSettings(_containerProvider);
                var objDownloadManager = _containerProvider.Resolve<IDownloadQueue>();
                // Start is called only when QueueRunning is false, so a queue that is already
                // running is not started again.
                if (objDownloadManager.QueueRunning == false)
                {
                    objDownloadManager.Start();
                }
                // With no such region the method returns here, but the finally block still runs
                // and closes the child window.
                if (!(_regionManager.Regions.ContainsRegionWithName("CPRegionName")))
                {
                    return;
                }
                var region = _regionManager.Regions["CPRegionName"];
                // Only the first view is removed, and an empty region is left untouched.
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);

            }
            finally
            {
                IShowChildWindow showWindow = _containerProvider.Resolve<IShowChildWindow>();
                showWindow.CloseChildWindow(_containerProvider);
            }
        }
    }
}
