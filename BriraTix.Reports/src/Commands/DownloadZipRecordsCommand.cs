/*
 * Opens a child popup showing a loading view and compresses support files on a background thread.
 * When the compression ends, the popup's view is swapped for one showing success or failure. Only
 * users with the Administrator role start the work. Other users get the authentication view in the
 * same region, and this command is recorded as the selected command. Each time the region is
 * updated, its first existing view is removed before the new one is added, so the region normally
 * holds a single view.
 */
using BriraTix.Core.Interface;
using BriraTix.Reports.Module;
using BriraTix.Reports.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BriraTix.Reports.Commands
{
    public class DownloadZipRecordsCommand : IDownloadZipRecordsCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroRoles _sisRoles;
        private readonly IShowChildWindow _objShowChildWindow;
        private readonly IViewAuthentication _objAuthentication;
        private readonly IMessages _msgConfig;
        private readonly ICompressSupportFiles _compressSupportFiles;
        /// <summary>
        /// Thread of the most recent administrator run; each Execute replaces it with a new,
        /// unstarted thread.
        /// </summary>
        private System.Threading.Thread zipThread;

        public DownloadZipRecordsCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IQuatetroRoles sisRoles, IShowChildWindow objShowChildWindow, IViewAuthentication objAuthentication, IMessages msgConfig, ICompressSupportFiles compressSupportFiles)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _sisRoles = sisRoles;
            _objShowChildWindow = objShowChildWindow;
            _objAuthentication = objAuthentication;
            _msgConfig = msgConfig;
            _compressSupportFiles = compressSupportFiles;
        }
        #region ICommand Members
        /// <summary>
        /// Always returns true, and CanExecuteChanged is never raised here, so bound controls never
        /// disable this command.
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
                // The role check decides between starting the compression and asking for
                // authentication first.
                if (_sisRoles.hasRole(RoleTypes.Administrator))
                {
                    int ht = 0;
                    int vt = 0;
                    // Closes any child window that is already open before reinitializing one, so
                    // that two popups are not stacked; ht and vt pass zero for both size values.
                    _objShowChildWindow.CloseChildWindow(_containerProvider);
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, ht, vt, true, WindowStyle.SingleBorderWindow, null, null);
                    var region = _regionManager.Regions["CPRegionName"];
                    // The view is resolved from the container and placed into the popup region
                    // before the thread is linked to it.
                    var rv = _containerProvider.Resolve<DownloadZipRecords>();
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(rv);
                    // The thread is created but not started, so the view can be set to loading and
                    // given the thread before any work runs.
                    this.zipThread = new Thread(StartZippingCommand);
                    rv.SetLoading();
                    rv.LinkThread(zipThread);
                    _objShowChildWindow.PopupChildWindow(false);
                    // Started last, only after the popup call has returned, so the loading view is
                    // already in place when compression begins.
                    zipThread.Start();
                }
                else
                {
                    // Non-administrator path: the same popup region is filled by the
                    // authentication loader instead of the zip view.
                    _objShowChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow, null, null);
                    var region = _regionManager.Regions["CPRegionName"];
                    _objAuthentication.LoadAuthentication(region, _containerProvider, true);
                    // Records this command as the selected command in the messages configuration,
                    // leaving the action for whatever the authentication flow does next.
                    _msgConfig.SelectedCommand = this;
                    _objShowChildWindow.PopupChildWindow(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the user sees no error from Execute
                // itself.
                _customLogger.LogException(ex);
            }
        }
        /// <summary>
        /// Runs on zipThread, so region and view changes are marshalled to the UI thread through
        /// the application dispatcher.
        /// </summary>
        public void StartZippingCommand()
        {
            try
            {
                _compressSupportFiles.StartCompressSupportFiles();
                // Invoke blocks this worker until the UI thread has replaced the view and marked
                // it successful.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var region = _regionManager.Regions["CPRegionName"];
                    var rv = _containerProvider.Resolve<DownloadZipRecords>();
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(rv);
                    rv.SetSuccess();
                });

            }
            catch (ThreadAbortException)
            {
                //Thread Aborted
            }
            catch (Exception ex)
            {
                // On failure, the view swap and the logging both run on the UI thread, and the
                // view is set to its failure state instead of success.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var region = _regionManager.Regions["CPRegionName"];
                    var rv = _containerProvider.Resolve<DownloadZipRecords>();
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(rv);
                    rv.SetFailure();
                    _customLogger.LogException(ex);
                });
            }    
        }
        #endregion
    }
}
