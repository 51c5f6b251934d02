using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    /// <summary>
    /// Toggles the facilitator: clears one already chosen, otherwise opens a selection screen that
    /// depends on self-service mode.
    /// </summary>
    public class FacilitatorViewCommand : IFacilitatorViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        private string _facilitatorSelectionInformation;
        private string FacilitatorSelectionInformation
        {
            // Looked up on first use and cached; if getMessage returns null, it is looked up again
            // next time.
            get { return _facilitatorSelectionInformation ?? (_facilitatorSelectionInformation = _msgFile.getMessage("FacilitatorSelectionInformation")); }
        }

        public FacilitatorViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object param)
        {
            return true; //Trainer button is always active
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                var userViewModel = _containerProvider.Resolve<IUserViewModel>();
                //If the Trainer is already selected, switch back to Normal (make Trainer off)
                if (userViewModel.FacilitatorUser != null)
                {
                    userViewModel.FacilitatorUser = null;
                }
                    //If trainer is not selected and Self-Service mode is off, proceed to Trainer option screen
                else if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode") != "yes")
                {
                    // Any config value other than exactly "yes" (case-sensitive) takes this
                    // branch, as if self-service were off.
                    _customLogger.LogMessageBox(FacilitatorSelectionInformation, Category.Info, Priority.Low);
                    userViewModel.NextClickIsEnrollingFacilitator = true; //make sure the next text is Ok and not Next
                    var gbtViewModel = _containerProvider.Resolve<IGBTViewModel>();
                    if (gbtViewModel != null)
                    {
                        // Recorded before navigating; skipped when the container returns no GBT
                        // view model.
                        gbtViewModel.strRedirectViewURI = "UserView";
                    }
                    // The region and view names are literals and must match the registered region
                    // and view.
                    _regionManager.RequestNavigate("MainContentRegionName", new Uri("UserView", UriKind.Relative));
                }
                //if selfservice is on, go to user select screen, single user mode
                else
                {
                    //If self mode is in turned on, goes to user selection
                    _containerProvider.Resolve<ISingleUserFacilitatorViewCommand>().Execute(null);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
