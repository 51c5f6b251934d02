/*
 * Saves the super-user barcode form and closes the child window that hosts it. Execute saves
 * through a new AdminBarcodeSUUpdateSaveData and sets a success message on the view model. It then
 * empties the "CPRegionName" region and closes the window through IShowChildWindow. The logger and
 * messages are resolved once in the constructor and reused by every call. Any exception along this
 * path is logged and reported as a failure message.
 */
using BriraTix.Barcode.Model;
using BriraTix.Core;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.Barcode.Commands
{
    public class AdminSUSaveUpdateBarcodeCommand : IAdminSUSaveUpdateBarcodeCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public AdminSUSaveUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        public bool CanExecute(object param) => true;
        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            try
            {
                var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
                AdminBarcodeSUUpdateSaveData adminBarcodeSUUpdateSaveData = new AdminBarcodeSUUpdateSaveData();
                adminBarcodeSUUpdateSaveData.SaveData(vm, sisConfig);

                // Only an IAdminSUUpdateBarcodeViewModel gets the message; other arguments are
                // still saved, and the window still closes.
                if (vm is IAdminSUUpdateBarcodeViewModel adminBarcodeViewModel)
                {
                    adminBarcodeViewModel.Message = _msgCofig.getMessage("BarcodeAdminSUSuccessMsg");
                }

                // The name check keeps the region indexer from throwing when the region is absent.
                // Only the first view is removed, so a region holding two views keeps one.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var countryRegion = _regionManager.Regions["CPRegionName"];
                    if (countryRegion.Views.Any())
                    {
                        countryRegion.Remove(countryRegion.Views.First());
                    }
                }

                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);

                // The catch also covers the region and window steps, so a failure after a
                // successful save still shows the could-not-save message.
                if (vm is IAdminSUUpdateBarcodeViewModel adminBarcodeViewModel)
                {
                    adminBarcodeViewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
        }
    }
}
