/*
 * Saves the data held by the view model passed to Execute, then runs the injected control-panel
 * view command with a null parameter. If saving or that command throws, the exception is logged
 * and, when the view model is an IAdminUpdateBarcodeViewModel, its Message is set to the text
 * found under the "CouldNotSaveSuccessfully" key.
 */
using BriraTix.Barcode.Model;
using BriraTix.Core.Interface;
using System;
using System.Windows.Input;

namespace BriraTix.Barcode.Commands
{
    public class AdminBarcodeControlPanelViewCommand: IAdminBarcodeControlPanelViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IViewControlPanelCommand _vcpCommand;
        public AdminBarcodeControlPanelViewCommand(IMessages messages, ICustomLogger customLogger, IQuatetroConfig sisConfig, IViewControlPanelCommand vcpCommand)
        {
            this._msgCofig = messages;
            this._customLogger = customLogger;
            this._sisConfig = sisConfig;
            this._vcpCommand = vcpCommand;
        }

        /// <summary>
        /// Always returns true, so the command is enabled whatever its parameter.
        /// </summary>
        public bool CanExecute(object? param)
        {
            return true;
        }
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? vm)
        {
            try
            {
                AdminBarcodeUpdateSaveData saveData = new();
                // The control-panel command runs only after SaveData returns without throwing, so
                // a failed save never reaches it.
                saveData.SaveData(vm, _sisConfig);
                ((ICommand)_vcpCommand).Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // Only view models of this interface get the failure text; for any other or null
                // vm the error is only logged.
                if(vm is IAdminUpdateBarcodeViewModel bvm)
                {
                    bvm.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
                
            }


        }
    }
}
