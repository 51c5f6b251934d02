/*
 * Runs the registered control panel view command, resolved from the container, when the download
 * panel asks to go back to it. If that fails, the exception is logged and a "could not save"
 * message is written onto the download view model passed as the parameter.
 */
using System;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
namespace BriraTix.Webservice;

class WebserviceDownloadControlPanelViewCommand : IWebserviceDownloadControlPanelViewCommand
{
    private readonly IContainerProvider _containerProvider;
    private readonly ICustomLogger _customLogger;
    private readonly IMessages msgCofig;
    private IRegionManager _regionManager;

    public WebserviceDownloadControlPanelViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        _containerProvider = containerProvider;
        _regionManager = rvr;
        msgCofig = _containerProvider.Resolve<IMessages>();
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
            _ = _containerProvider.Resolve<IQuatetroConfig>();
            // The control panel command is resolved on every call and run with a null parameter.
            _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);

        }
        catch (Exception ex)
        {
            // The parameter must be a WebserviceDownloadViewModel here, since the message is
            // written through an as-cast with no null check.
            _customLogger.LogException(ex);
            (vm as WebserviceDownloadViewModel).Message =
                msgCofig.getMessage("CouldNotSaveSuccessfully");
        }
    }
}
