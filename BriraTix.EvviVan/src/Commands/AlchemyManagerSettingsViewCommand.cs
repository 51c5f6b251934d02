/*
 * Opens the Alchemy manager settings in a child window, depending on the user's role. A user with
 * the LMSAdmin role has the child window closed and initialized again, the region's first view
 * replaced by AlchemyManagerSettingsView, and the window popped up. Any other user instead gets an
 * authentication view loaded into the same "CPRegionName" region, and this command is stored in
 * IMessages.SelectedCommand before the popup. Exceptions are logged and not rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.EvviVan.View;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Commands
{
    public class AlchemyManagerSettingsViewCommand : IAlchemyManagerSettingsViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private IMessages _msgConfig;
        private readonly IQuatetroRoles _sisRoles;
        private readonly IShowChildWindow _objShowChildWindow;
        private readonly IViewAuthentication _objAuthentication;

        public AlchemyManagerSettingsViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IQuatetroRoles sisRoles, IShowChildWindow objShowChildWindow, IViewAuthentication objAuthentication, IMessages msgConfig)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _sisRoles = sisRoles;
            _objShowChildWindow = objShowChildWindow;
            _objAuthentication = objAuthentication;
            _msgConfig = msgConfig;
        }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                if (_sisRoles.hasRole(RoleTypes.LMSAdmin))
                {
                    // Both sizes are 0, the same literals the non-admin branch passes to
                    // InitializeChildWindow.
                    int height = 0;
                    int width = 0;
                    // CloseChildWindow runs before InitializeChildWindow, so the current child
                    // window is handled before a new one is set up.
                    _objShowChildWindow.CloseChildWindow(_containerProvider);
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, height, width, true, WindowStyle.None);
                    // The region is read through the indexer without a ContainsRegionWithName
                    // check, so an unregistered region throws here and the exception is caught and
                    // logged below.
                    var region = _regionManager.Regions["CPRegionName"];
                    var view = _containerProvider.Resolve<AlchemyManagerSettingsView>();
                    // At most one existing view is removed before the settings view is added, so
                    // the region shows only the new view if it held one before.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                    region.Add(view);
                    _objShowChildWindow.PopupChildWindow(false);
                }
                else
                {
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.None);
                    var authRegion = _regionManager.Regions["CPRegionName"];
                    _objAuthentication.LoadAuthentication(authRegion, _containerProvider, true);
                    // SelectedCommand is set to this instance after LoadAuthentication and before
                    // the popup is shown.
                    _msgConfig.SelectedCommand = this;
                    _objShowChildWindow.PopupChildWindow(false);
                }

            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            
        }

        public void Initialize()
        {
        }
    }
}
