/*
 * Saves the barcode form through AdminBarcodeUpdateSaveData and closes its child window. The steps
 * match the super-user save: save, set a success message, clear the first view from
 * "CPRegionName", close the window. All five dependencies come in through the constructor rather
 * than being resolved, so every call uses the same config, messages and logger instances.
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
    public class AdminSaveUpdateBarcodeCommand : IAdminSaveUpdateBarcodeCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IContainerProvider _containerProvider;

        public AdminSaveUpdateBarcodeCommand(IContainerProvider containerProvider, IRegionManager rvr, IMessages messages, ICustomLogger customLogger, IQuatetroConfig sisConfig)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig = messages;
            _customLogger = customLogger;
            _sisConfig = sisConfig;
        }
        public bool CanExecute(object param) => true;
        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            try
            {
                AdminBarcodeUpdateSaveData adminBarcodeUpdateSaveData = new AdminBarcodeUpdateSaveData();
                adminBarcodeUpdateSaveData.SaveData(vm, _sisConfig);
                // Only an IAdminUpdateBarcodeViewModel receives the message. The key is the same
                // one the super-user save command uses.
                if (vm is IAdminUpdateBarcodeViewModel adminBarcodeViewModel)
                {
                    adminBarcodeViewModel.Message = _msgCofig.getMessage("BarcodeAdminSUSuccessMsg");
                }

                // The name check keeps the indexer from throwing when the region is absent. Only
                // the first view is removed.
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

                // The catch covers the region and window steps as well, so a failure after the
                // save has finished still reports that it could not save.
                if (vm is IAdminUpdateBarcodeViewModel adminBarcodeViewModel)
                {
                    adminBarcodeViewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
        }
    }
}
