/*
 * Saves proxy settings through the LMSProxyUpdateViewModel passed to Execute. If the view model
 * then carries a Message, it stops. Otherwise it refreshes the LMS settings, removes the first
 * view of the "CPRegionName" region and executes the control panel command with null. Unlike the
 * admin update command, success is judged by an empty Message rather than a returned flag.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.LMS.ViewModel;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands;

public class LmsProxyUpdateViewControlPanelCommand : ILmsProxyUpdateViewControlPanelCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public LmsProxyUpdateViewControlPanelCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        //Get contaniner provider and Custom logger instace
        _containerProvider = containerProvider;
        _regionManager = rvr;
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

        try
        {
            // `as` yields null for any other argument type, so the next call then throws a
            // NullReferenceException, which the catch below logs.
            var lmsProxyUpdateViewModel = (vm as LMSProxyUpdateViewModel);
            lmsProxyUpdateViewModel.SaveData(vm);
            // A password mismatch leaves its message on the view model and the window open.
            if (!string.IsNullOrEmpty(lmsProxyUpdateViewModel.Message))
            {
                // Any non-empty Message ends the command here, before settings are refreshed or
                // the region is touched.
                return;
            }

            LmsAdminRefreshSimpleSoap _lmsAdminRefreshSimpleSoap = new LmsAdminRefreshSimpleSoap();

            _lmsAdminRefreshSimpleSoap.RefreshLmsSettings(_containerProvider);
            //remove
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                var region = _regionManager.Regions["CPRegionName"];

                if (region.Views.Any())
                {
                    // Only the first view is removed; the Any check keeps First from throwing when
                    // the region is empty.
                    region.Remove(region.Views.First());
                }
            }

            _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);




        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed, so the caller gets no exception.
            _customLogger.LogException(ex);
        }
    }

}
