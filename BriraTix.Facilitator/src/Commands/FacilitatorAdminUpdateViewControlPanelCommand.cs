/*
 * Saves the facilitator admin settings and returns to the control panel. Execute hands the view
 * model parameter and the resolved config service to a new FacilitatorAdminSaveData, then runs the
 * control panel view command. If saving or navigation throws, the error is logged, and the view
 * model, when the parameter is one, gets the could-not-save message.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.Model;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    public class FacilitatorAdminUpdateViewControlPanelCommand : IFacilitatorAdminUpdateViewControlPanelCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IContainerProvider _containerProvider;

        public FacilitatorAdminUpdateViewControlPanelCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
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
                IQuatetroConfig _quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
                
                var facilitatorAdminSaveData = new FacilitatorAdminSaveData();
                // Any exception here skips the navigation below, so the current view stays open
                // and shows the failure message.
                facilitatorAdminSaveData.SaveData(vm, _quatetroConfig);
                _containerProvider.Resolve<IViewControlPanelCommand>().Execute(null); // exit to control panel
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                IFacilitatorAdminUpdateViewModel? facilitatorAdminUpdateViewModel = vm as IFacilitatorAdminUpdateViewModel;
                if (facilitatorAdminUpdateViewModel != null)
                {
                    facilitatorAdminUpdateViewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
        }
    }
}
