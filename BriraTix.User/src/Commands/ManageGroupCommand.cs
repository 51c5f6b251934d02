/*
 * Opens the manage-users dialog. It logs the request, resets the manage view model, sets up a 600
 * by 800 child window, shows ManageView in the "CPRegionName" region and pops the window up. Once
 * the window is shown, it hooks the window's Closed event so that SearchText2 is cleared when the
 * dialog closes.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    public class ManageGroupCommand : IManageGroupCommand
    {
        #region declaration
        private readonly ICustomLogger _customLogger;
        private readonly IManageUserViewModel _muvm;
        /// <summary>
        /// Holds the last child window this command attached its Closed handler to.
        /// </summary>
        private Window _objChildWindow;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        #endregion

        public ManageGroupCommand(IContainerProvider containerProvider, IRegionManager rm, IManageUserViewModel muvm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _muvm = muvm;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        public void Execute(object param)
        {
            _customLogger.Log("QUATETRO tracker -- Open manage users.", Category.Info, Priority.Low);
            
            // Cleanup runs before the view is placed, so the dialog opens on a reset view model.
            _muvm.ManageUserCleanup();

            const int height = 600;
            const int width = 800;

            var swcvm = _containerProvider.Resolve<IShowChildWindow>();
            swcvm.InitializeChildWindow(_containerProvider, height, width, true, WindowStyle.SingleBorderWindow, null, null);
            

            var region = _regionManager.Regions["CPRegionName"];
            var manageView = _containerProvider.Resolve<ManageView>();

            // Only the first existing view is removed, so ManageView replaces the region's current
            // content.
            if (region.Views.Any())
                region.Remove(region.Views.First());
            region.Add(manageView);

            swcvm.PopupChildWindow();


            // The child window is read from IMessages after PopupChildWindow; if it is not a
            // Window, no handler is attached and SearchText2 is left unchanged.
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow != null)
            {
                _objChildWindow.Closed += objChildWindow_Closed;
            }
        }
        private void objChildWindow_Closed(object sender, EventArgs e)
        {
            _muvm.SearchText2 = string.Empty;
        }
    }
}
