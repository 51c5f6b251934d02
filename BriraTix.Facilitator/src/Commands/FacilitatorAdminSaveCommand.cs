/*
 * Saves the facilitator-required setting from the admin update view model and closes the popup.
 * Execute takes the view model as its parameter and copies its checkbox into the shared
 * IGBTViewModel. It writes "yes" or "no" to the config path under training_module and sets a
 * success message. It then removes the first view of the "CPRegionName" region and closes the
 * child window. Any exception, including a parameter of the wrong type, is logged and turned into
 * a failure message on the view model when there is one.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System.Linq;
using System;


namespace BriraTix.Facilitator.Commands
{
    public class FacilitatorAdminSaveCommand : IFacilitatorAdminSaveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IGBTViewModel _objGBTviewmodel;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// Messages, the logger and the shared view model are resolved once at construction, while
        /// the config service is resolved on each Execute.
        /// </summary>
        public FacilitatorAdminSaveCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _msgCofig = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _objGBTviewmodel = _containerProvider.Resolve<IGBTViewModel>();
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
                IFacilitatorAdminUpdateViewModel? facilitatorAdminUpdateViewModel = vm as IFacilitatorAdminUpdateViewModel;
                // A null parameter or one of another type is raised as an exception so that the
                // catch block logs it, and in that case no message can be shown.
                if (!(vm is IFacilitatorAdminUpdateViewModel))
                {
                    throw new Exception("facilitatorAdminUpdateViewModel was null.");
                }

                bool isFacilitatorRequiredChecked = facilitatorAdminUpdateViewModel.IsFacilitatorRequiredChecked;
                // The config stores the flag as text: true becomes "yes" and false becomes "no".
                string facilitatorRequiredValue = isFacilitatorRequiredChecked ? "yes" : "no";
                _objGBTviewmodel.FacilitatorRequired = isFacilitatorRequiredChecked;
                _quatetroConfig.UpdateConfigValue("//training_module//facilitator_required", facilitatorRequiredValue);
                facilitatorAdminUpdateViewModel.Message = _msgCofig.getMessage("SavedSuccessfully");
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion iregion = _regionManager.Regions["CPRegionName"];
                    if (iregion.Views.Any())
                    { iregion.Remove(iregion.Views.First()); }
                }

                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // The variable from the try block is out of scope here, so the parameter is cast
                // again.
                IFacilitatorAdminUpdateViewModel? facilitatorAdminUpdateViewModel = vm as IFacilitatorAdminUpdateViewModel;
                if (facilitatorAdminUpdateViewModel != null)
                {
                    facilitatorAdminUpdateViewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                }
            }
        }
    }
}
