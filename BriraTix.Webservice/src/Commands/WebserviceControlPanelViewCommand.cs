/*
 * Opens the control panel through IViewControlPanelCommand unless a course list download is
 * running, resolving both collaborators from the container on each call. Any failure is logged
 * and, if the argument is a WebserviceDownloadViewModel, reported through its Message using a
 * localized text.
 */
using System;
using Alchemy.Localization;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    internal class WebserviceControlPanelViewCommand: IWebserviceControlPanelViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IContainerProvider _containerProvider;
        private IRegionManager _regionManager;

        public WebserviceControlPanelViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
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
                // While the download reports in progress the call returns silently, with nothing
                // logged or shown.
                if (_containerProvider.Resolve<IDownloadCourses>().GetIsDownloadingCourseList())
                {
                    return;
                }
                _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // Any other argument, including null, leaves the failure recorded only in the log.
                if(vm is WebserviceDownloadViewModel viewModel)
                    viewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
            }
        }
    }
}
