/*
 * Shows the download file view only when the resolved IWebserviceViewModel has ShowDownloadContent
 * set, and otherwise returns without effect; the view work itself is delegated with a null
 * argument.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Commands
{
    public class WebserviceDownloadContentViewCommand: IWebserviceDownloadContentViewCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        public WebserviceDownloadContentViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
        }

        public bool CanExecute(object x)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object x)
        {
            // There is no try/catch here, so a failing Resolve reaches the caller.
            if (_containerProvider.Resolve<IWebserviceViewModel>().ShowDownloadContent == false)
                return;
            _containerProvider.Resolve<IWebserviceDownloadFileViewCommand>().Execute(null);
        }
    }
}
