/*
 * Validates and saves the EvviVan settings through EvviVanaveData. When that succeeds, it runs the
 * resolved IViewControlPanelCommand with a null parameter. If anything throws, the exception is
 * logged, and when vm is an IAdminUpdateBarcodeViewModel its Message is set to the
 * "CouldNotSaveSuccessfully" text.
 */
using System;
using System.Windows.Input;
using BriraTix.EvviVan.Model;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.EvviVan.Commands
{
    public class EvviVanControlPanelViewCommand : IEvviVanControlPanelViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages msgCofig;

        public EvviVanControlPanelViewCommand(IContainerProvider containerProvider, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            // IMessages is resolved once, in the constructor, and the same instance is reused on
            // every Execute call.
            msgCofig = _containerProvider.Resolve<IMessages>();
            _customLogger = customLogger;

        }
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        public void Execute(object vm)
        {
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var sisAuthentication = _containerProvider.Resolve<IAuthenticate>();
            var sisRegistry = _containerProvider.Resolve<IQuatetroRegistry>();
            try
            {
                var objData = new EvviVanaveData();
                // A failed check (for example passwords that differ) keeps the settings open.
                if (!objData.EvviVanaveDataValues(sisRegistry, vm, msgCofig, sisConfig, sisAuthentication)) return;
                ((ICommand)_containerProvider.Resolve<IViewControlPanelCommand>()).Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // The error text is shown only when vm implements IAdminUpdateBarcodeViewModel.
                // Any other vm gets the log entry alone.
                var viewModel = vm as IAdminUpdateBarcodeViewModel;
                if (viewModel != null) viewModel.Message = msgCofig.getMessage("CouldNotSaveSuccessfully");

            }
        }
    }
}
