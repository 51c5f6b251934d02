/*
 * Saves the admin LMS settings held by the object passed to Execute. Only when that save returns
 * true does it refresh the LMS settings, remove the first view from the "CPRegionName" region, and
 * run the control panel command resolved from the container. The messages and logger services are
 * resolved once in the constructor. The config and authentication services are resolved again on
 * each Execute call. Any exception in this sequence is logged and not rethrown.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.LMS.Model;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands;

public class LmsAdminUpdateViewControlPanelCommand : ILmsAdminUpdateViewControlPanelCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _msgCofig;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public LmsAdminUpdateViewControlPanelCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        //Get contaniner provider and Custom logger instace
        _containerProvider = containerProvider;
        _regionManager = rvr;
        _msgCofig = _containerProvider.Resolve<IMessages>();
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
    }
    public bool CanExecute(object param)
    {
        return true;
    }
    public event EventHandler? CanExecuteChanged;

    public void Execute(Object vm)
    {
        var _quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
        var _authenticate = _containerProvider.Resolve<IAuthenticate>();
        try
        {
            LmsAdminSaveData _lmsAdminSaveData = new LmsAdminSaveData();
            // This result gates everything below: on false, nothing is refreshed or rebuilt and no
            // error is raised here.
            bool IsDataSaveInSettingUcFile = _lmsAdminSaveData.SaveData(vm, _msgCofig, _quatetroConfig, _authenticate, _customLogger);
            

            LmsAdminRefreshSimpleSoap _lmsAdminRefreshSimpleSoap = new LmsAdminRefreshSimpleSoap();
            if (IsDataSaveInSettingUcFile)
            {
                
                _lmsAdminRefreshSimpleSoap.RefreshLmsSettings(_containerProvider);
                //remove
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var region = _regionManager.Regions["CPRegionName"];

                    // Removes at most one view, the first one; checking Any first keeps First from
                    // throwing on an empty region.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                }

                // Runs with a null parameter whether or not the region existed or held a view.
                _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);

            }


        }
        catch (Exception ex)
        {
            // Exceptions from the save, refresh, region or command steps end up here and are only
            // logged.
            _customLogger.LogException(ex);
        }
    }

}
