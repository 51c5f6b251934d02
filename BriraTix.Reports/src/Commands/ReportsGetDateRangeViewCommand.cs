/*
 * Opens a date-range report view in a child popup, but only for users with the Administrator role.
 * Other users get the authentication view in the same popup region, and this command is recorded
 * as the selected command. Exceptions are logged rather than propagated.
 */
using BriraTix.Core.Interface;
using BriraTix.Reports.Module;
using BriraTix.Reports.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Reports.Commands
{
    public class ReportsGetDateRangeViewCommand : IReportsGetDateRangeViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroRoles _sisRoles;
        private readonly IShowChildWindow _objShowChildWindow;
        private readonly IViewAuthentication _objAuthentication;
        private readonly IMessages _msgConfig;

        public ReportsGetDateRangeViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IQuatetroRoles sisRoles, IShowChildWindow objShowChildWindow, IViewAuthentication objAuthentication, IMessages msgConfig)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _sisRoles = sisRoles;
            _objShowChildWindow = objShowChildWindow;
            _objAuthentication = objAuthentication;
            _msgConfig = msgConfig;
        }
        #region ICommand Members
        /// <summary>
        /// Always true; CanExecuteChanged is declared but never raised, so the command is never
        /// disabled.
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
                // Only administrators reach the date-range view; everyone else is routed to
                // authentication first.
                if (_sisRoles.hasRole(RoleTypes.Administrator))
                {
                    int ht = 0;
                    int vt = 0;
                    // Any open child window is closed before a new one is initialized with zero
                    // for both size values.
                    _objShowChildWindow.CloseChildWindow(_containerProvider);
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, ht, vt, true, WindowStyle.SingleBorderWindow, null, null);
                    var region = _regionManager.Regions["CPRegionName"];
                    var rv = _containerProvider.Resolve<ReportsGetDateRange>();
                    // Removes only the first existing view, so the region normally ends up showing
                    // just the new date-range view.
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(rv);
                    _objShowChildWindow.PopupChildWindow(false);
                }
                else
                {
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow, null, null);
                    var region = _regionManager.Regions["CPRegionName"];
                    _objAuthentication.LoadAuthentication(region, _containerProvider, true);
                    // Stores this command as the selected one before the authentication popup is
                    // shown.
                    _msgConfig.SelectedCommand = this;
                    _objShowChildWindow.PopupChildWindow(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, with no message shown to the user.
                _customLogger.LogException(ex);
            }
        }
        #endregion
    }
}
