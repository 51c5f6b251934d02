/*
 * Opens the super-user barcode editor in a child window. Execute initializes the window through
 * IShowChildWindow. It replaces whatever view sits in the "CPRegionName" region with a
 * container-resolved AdminSUUpdateBarcode, then pops the window up. Any exception is logged.
 */
using BriraTix.Barcode.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.Barcode.Commands
{
    public class AdminSUUpdateBarcodeCommand : IAdminSUUpdateBarcodeCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private ICustomLogger _customLogger;

        public AdminSUUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
        }
        public bool CanExecute(object param) => true;
        public event EventHandler CanExecuteChanged;
        public void Execute(object param)
        {
            // The logger is resolved on every call and before the try, so a resolution failure
            // here goes to the caller.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            try
            {
                showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow);
                // There is no ContainsRegionWithName check here, so a missing region throws and
                // the catch logs it. The window has then been initialized but is never popped up.
                var regionContentRegion = _regionManager.Regions["CPRegionName"];
                var adminBarcodeView = _containerProvider.Resolve<AdminSUUpdateBarcode>();

                if (regionContentRegion.Views.Any())
                {
                    regionContentRegion.Remove(regionContentRegion.Views.First());
                }

                // The old view is removed first, so one view is swapped for another rather than
                // added alongside it.
                regionContentRegion.Add(adminBarcodeView);
                showChildWindow.PopupChildWindow(false);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
