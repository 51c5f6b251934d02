/*
 * Handles the save button on the download screen. It resolves the configuration and passes it,
 * with the view model parameter, to a new WebserviceDownloadSave. Any exception that escapes is
 * logged and shown to the user in an error message box, owned by the active window.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

internal class WebserviceDownloadSaveCommand : IWebserviceDownloadSaveCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _msgCofig;
    private readonly IContainerProvider _containerProvider;
    private IRegionManager _regionManager;

    public WebserviceDownloadSaveCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
            IQuatetroConfig sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            // A new saver is created for each call, so no state carries over between saves.
            var download = new WebserviceDownloadSave();
            download.SaveData(_containerProvider, vm, sisConfig);
        }
        catch (Exception ex)
        {
            // SaveData logs errors inside its own try, so this catch handles failures outside it,
            // such as resolving the configuration or SaveData's logger.
            _customLogger.LogException(ex);
            // The owner is the currently active window, or null when no window is active.
            WPFMessageBox.Show(Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive),
                   _msgCofig.getMessage("CourseFailedErrorInformation"),
                   "Error", MessageBoxButton.OK, MessageBoxImage.Error);

        }
    }
}
