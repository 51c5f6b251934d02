using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.ControlPanel.View;
using System;
using System.Windows.Input;
using System.Linq;

namespace BriraTix.ControlPanel.Commands
{
    /// <summary>
    /// This class is used to display the control panel view
    /// </summary>
    public class ViewControlPanelCommand : IViewControlPanelCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IContainerProvider _containerProvider;
        private IMessages _msgFile;
        public ViewControlPanelCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
        }

        /// <summary>
        /// tells if authentication for control panel is completed or not
        /// </summary>
        public bool KioskControlPanelAuthenticationComplete { get; set; }

        /// <summary>
        /// tells if command can be executed; it always can.
        /// </summary>
        public bool CanExecute(object user)
        {
            return true;
        }

        //Default eventhandler of ICommand
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// This method is used to get the event and display the control panel or the authentication view
        /// </summary>
        public void Execute(object user)
        {
            try
            {
                int childwidth = 0;
                int childheight = 0;
                IShowChildWindow showChildWin = _containerProvider.Resolve<IShowChildWindow>();
                // With self-service mode set to "no", no password is asked and the panel opens
                // directly.
                if (_sisConfig.getConfigValue("//training_module//selfservice_mode").Equals("no", StringComparison.InvariantCultureIgnoreCase))
                {
                    KioskControlPanelAuthenticationComplete = true;
                }
                if (KioskControlPanelAuthenticationComplete)
                {
                    // Reset before the panel is shown, so the next call asks for the password
                    // again.
                    KioskControlPanelAuthenticationComplete = false;
                    showChildWin.InitializeChildWindow(_containerProvider, childwidth, childheight, true, System.Windows.WindowStyle.SingleBorderWindow);
                    IRegion serviceRegion = _regionManager.Regions["CPRegionName"];
                    ControlPanelView controlPanelView = _containerProvider.Resolve<ControlPanelView>();
                    // Only the first existing view is removed before the panel is added.
                    if (serviceRegion.Views.Any())
                    {
                        serviceRegion.Remove(serviceRegion.Views.First());
                    }
                    serviceRegion.Add(controlPanelView);
                }
                else
                {
                    // Set before the prompt is shown, so the next Execute takes the panel branch
                    // instead of asking again.
                    KioskControlPanelAuthenticationComplete = true;
                    childwidth = 0;
                    childheight = 0;
                    IViewAuthentication authentication = _containerProvider.Resolve<IViewAuthentication>();
                    showChildWin.InitializeChildWindow(_containerProvider, childwidth, childheight, true, System.Windows.WindowStyle.SingleBorderWindow);
                    IRegion serviceRegion = _regionManager.Regions["CPRegionName"];
                    // No "Show all" on the panel's own prompt: it would open the panel without the
                    // password, the flag above being already set.
                    authentication.LoadAuthentication(serviceRegion, _containerProvider, false);
                    _msgFile = _containerProvider.Resolve<IMessages>();
                    // This command is stored as the selected command; when it runs again, the flag
                    // set above sends it to the panel branch.
                    _msgFile.SelectedCommand = _containerProvider.Resolve<IViewControlPanelCommand>();
                }
                // Both branches fill the same region before the child window is shown.
                showChildWin.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the child window may then not be shown.
                _customLogger.LogException(ex);
            }
        }
    }
}
