/*
 * Opens a child popup window holding a freshly resolved DisplayPresentationOptionsAdminUpdate
 * view. It initializes a child-window helper from the container, replaces the view in the
 * "CPRegionName" region, then calls PopupChildWindow. Exceptions inside the try block are logged,
 * not rethrown.
 */
using BriraTix.Core.Interface;
using BriraTix.Display.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;
namespace BriraTix.Display.Commands
{
    public class DisplayPresentationOptionsViewCommand : IDisplayPresentationOptionsViewCommand
    {
        ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        public DisplayPresentationOptionsViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _containerProvider.Resolve<IMessages>();
        }
        public bool CanExecute( object param ) { return true; }
        public event EventHandler CanExecuteChanged;
        public void Execute( object vm )
        {
            // Resolved before the try so the catch block can use it; a failure here escapes
            // unlogged.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            try
            {
                //open the childwindow
                int ww = 0; int wh = 0; bool hasCloseButton = true; WindowStyle windowStyle = WindowStyle.SingleBorderWindow; string header = null; string headerStyle = null;
                var shcw = _containerProvider.Resolve<IShowChildWindow>();
                shcw.InitializeChildWindow(_containerProvider, ww, wh, hasCloseButton, windowStyle, header, headerStyle);
                // The region indexer throws if no region with this name is registered, which lands
                // in the catch below.
                var region = _regionManager.Regions["CPRegionName"];
                DisplayPresentationOptionsAdminUpdate dpoau = _containerProvider.Resolve<DisplayPresentationOptionsAdminUpdate>();
                // Only the first existing view is removed, so a region with one prior view ends up
                // holding just the new one.
                if (region.Views.Any()) { region.Remove(region.Views.First()); }
                region.Add(dpoau);
                // Called only after the region content has been replaced.
                shcw.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
