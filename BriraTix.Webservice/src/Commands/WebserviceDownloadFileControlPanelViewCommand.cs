/*
 * Opens the control panel through IViewControlPanelCommand with no guard on running downloads. A
 * failure is logged and, when the argument is a WebserviceDownloadViewModel, its Message is set to
 * the localized "CouldNotSaveSuccessfully" text.
 */
using System;
using Alchemy.Localization;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    internal class WebserviceDownloadFileControlPanelViewCommand : IWebserviceDownloadFileControlPanelViewCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private IRegionManager _regionManager;
        
        public WebserviceDownloadFileControlPanelViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
                // IViewControlPanelCommand is resolved on each call rather than at construction.
                _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // Any other argument, including null, leaves the error only in the log.
                if(vm is WebserviceDownloadViewModel viewModel)
                    viewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
            }
        }
    }
}
