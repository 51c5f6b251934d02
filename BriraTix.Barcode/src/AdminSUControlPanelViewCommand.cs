/*
 * Saves the super-user barcode form and then moves on to the control panel view. Execute passes
 * the view model and the resolved config to a new AdminBarcodeSUUpdateSaveData. The resolved
 * IViewControlPanelCommand runs only if SaveData returns without throwing. Any exception is logged
 * and, for an IAdminSUUpdateBarcodeViewModel, shown as a failure message.
 */
using BriraTix.Barcode.Model;
using BriraTix.Core;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;

namespace BriraTix.Barcode.Commands
{
    public class AdminSUControlPanelViewCommand : IAdminSUControlPanelViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IContainerProvider _containerProvider;

        public AdminSUControlPanelViewCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _msgCofig = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        public bool CanExecute(object param) => true;
        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            // This is resolved outside the try, so a failure here reaches the caller instead of
            // being logged.
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            try
            {
                AdminBarcodeSUUpdateSaveData adminBarcodeSUUpdateSaveData = new AdminBarcodeSUUpdateSaveData();
                adminBarcodeSUUpdateSaveData.SaveData(vm, sisConfig);
                _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);

                // Any other view model type gets only the log entry and no message.
                if (vm is IAdminSUUpdateBarcodeViewModel adminBarcodeViewModel)
                {
                    adminBarcodeViewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
        }
    }
}
