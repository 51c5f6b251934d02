/*
 * Manages one child window at a time, kept in the ChildWindow property of the IMessages service
 * resolved from the container. While that window is open, the main shell is disabled and dimmed.
 * InitializeChildWindow closes any previous child, builds a new one and stores the container
 * provider. PopupChildWindow, SetOwner, SetTopmost and SetView rely on that stored provider, so
 * InitializeChildWindow must be called first. The new window receives the region manager, so views
 * can be placed into the CPRegionName region through SetView. When the window was built with
 * enableShell, closing it restores the shell, clears the stored window and removes the region's
 * view.
 */
using BriraTix.Core.Interface;
using BriraTix.Shell.Views;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BriraTix.Shell.Model
{
    public class ShowChildWindow : IShowChildWindow
    {
        /// <summary>
        /// Set only by InitializeChildWindow. The methods without a provider parameter read this
        /// field, so they fail with a null reference if called before InitializeChildWindow.
        /// </summary>
        private IContainerProvider _containerProvider;

        public void InitializeChildWindow(IContainerProvider contanierProvider, int height, int width, bool enableShell = true,
            WindowStyle windowStyle = WindowStyle.ToolWindow, string title = null, string iconPath = null)
        {
            _containerProvider = contanierProvider;

            // Any previous child is closed before the new one is built, so only one child window
            // is held at a time.
            ChildWindow obj = contanierProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
            obj?.Close();

            SetChildWindow(height, width, enableShell, windowStyle, title, iconPath);

            // The shell is disabled and dimmed to 40% opacity while the child is open;
            // objChild_Closed restores both.
            Views.Shell objShell = System.Windows.Application.Current.MainWindow as Views.Shell;
            if (objShell != null)
            {
                objShell.IsEnabled = false;
                objShell.Opacity = Convert.ToDouble(0.4);
            }
        }

        /// <summary>
        /// Clears the stored window itself after closing, which also covers windows built with
        /// enableShell false that have no Closed handler. The shell's enabled state is restored
        /// only by that handler. Does nothing when no child is stored.
        /// </summary>
        public void CloseChildWindow(IContainerProvider containerProvider)
        {
            ChildWindow childWindow = containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
            if (childWindow != null)
            {
                childWindow.Close();
                containerProvider.Resolve<IMessages>().ChildWindow = null;
            }
        }

        /// <summary>
        /// With showDialog, the window is made topmost and shown modally, so ShowDialog blocks
        /// until the window closes. Otherwise it is shown modeless and brought to the front. Does
        /// nothing when no child is stored.
        /// </summary>
        public void PopupChildWindow(bool showDialog = false)
        {
            ChildWindow childWindow = _containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
            if (childWindow != null)
            {
                if (showDialog)
                {
                    childWindow.Topmost = true;
                    childWindow.ShowDialog();
                    childWindow.Activate();
                }
                else
                {
                    childWindow.Show();
                    childWindow.Activate();
                }
            }
        }

        public void SetOwner(object window)
        {
            ChildWindow childWindow = _containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
            if (childWindow != null)
            {
                // An argument that is not a Window becomes a null owner.
                childWindow.Owner = window as Window;
            }
        }

        public void SetTopmost(bool onTop)
        {
            ChildWindow childWindow = _containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
            if (childWindow != null)
            {
                childWindow.Topmost = onTop;
            }
        }

        /// <summary>
        /// The icon is loaded from the application's own resources by prefixing iconPath with the
        /// application pack URI root. Empty paths, a null provider or no stored child leave the
        /// icon unchanged.
        /// </summary>
        public void SetIcon(IContainerProvider containerProvider, string iconPath)
        {
            if (!String.IsNullOrEmpty(iconPath) && containerProvider != null)
            {
                Uri uriSource = new Uri(@"pack://application:,,,/" + iconPath, UriKind.RelativeOrAbsolute);
                ChildWindow childWindow = containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
                if (childWindow != null && uriSource != null)
                {
                    childWindow.Icon = BitmapFrame.Create(uriSource);
                }
            }
        }

        /// <summary>
        /// A null or empty title leaves the current title unchanged.
        /// </summary>
        public void SetTitle(IContainerProvider containerProvider, string titleName)
        {
            if (!String.IsNullOrEmpty(titleName) && containerProvider != null)
            { 
                ChildWindow childWindow = containerProvider.Resolve<IMessages>().ChildWindow as ChildWindow;
                if (childWindow != null)
                {
                    childWindow.Title = titleName;
                }
            }
        }


        /// <summary>
        /// Builds the child window and stores it in IMessages.ChildWindow without showing it;
        /// PopupChildWindow does the showing.
        /// </summary>
        private void SetChildWindow(int height, int width, bool enableShell = true,
            WindowStyle windowStyle = WindowStyle.ToolWindow, string title = null, string iconPath = null)
        {
            ChildWindow objChild = new ChildWindow();
            if (enableShell)
            {
                // Only with enableShell does closing re-enable the shell and clear the region;
                // without it, those steps don't run on close.
                objChild.Closed += new EventHandler(objChild_Closed);
            }

            // In both branches the container's region manager is attached to the new window. An
            // already registered CPRegionName is removed first, so the name is free for a region
            // registered afterwards; SetView and objChild_Closed look that region up.
            if (!_containerProvider.Resolve<IRegionManager>().Regions.ContainsRegionWithName("CPRegionName"))
            {
                RegionManager.SetRegionManager(objChild, _containerProvider.Resolve<IRegionManager>());
            }
            else
            {
                _containerProvider.Resolve<IRegionManager>().Regions.Remove("CPRegionName");
                RegionManager.SetRegionManager(objChild, _containerProvider.Resolve<IRegionManager>());
            }

            // Zero for both leaves Height and Width as NaN, meaning Auto. Otherwise 20 is added to
            // the height only: 400 by 600 gives a window 420 high and 600 wide. A single zero is
            // taken literally.
            if (height == 0 && width == 0)
            {
                objChild.Height = double.NaN;
                objChild.Width = double.NaN;
            }
            else
            {
                objChild.Height = height + 20;
                objChild.Width = width;
            }


            if (!string.IsNullOrEmpty(iconPath))
            {
                Uri uriSource = new Uri(@"pack://application:,,,/" + iconPath, UriKind.RelativeOrAbsolute);
                objChild.Icon = BitmapFrame.Create(uriSource);
            }

            // Without a title, the localised AdministrativeSettings message is used.
            objChild.Title = title ?? _containerProvider.Resolve<IMessages>().getMessage("AdministrativeSettings");
            objChild.WindowStyle = windowStyle;

            // The main window becomes the owner when it is a Shell; otherwise the owner is null.
            objChild.Owner = System.Windows.Application.Current.MainWindow as Views.Shell;
            _containerProvider.Resolve<IMessages>().ChildWindow = null;
            _containerProvider.Resolve<IMessages>().ChildWindow = objChild;
        }

        /// <summary>
        /// Undoes InitializeChildWindow: re-enables, undims and activates the shell, and forgets
        /// the stored window. If CPRegionName exists, it also removes that region's first view.
        /// </summary>
        private void objChild_Closed(object sender, EventArgs e)
        {
            Views.Shell objShell = System.Windows.Application.Current.MainWindow as Views.Shell;
            if (objShell != null)
            {
                objShell.IsEnabled = true;
                objShell.Opacity = Convert.ToDouble(1);
                objShell.Activate();
            }
            _containerProvider.Resolve<IMessages>().ChildWindow = null;
            if (_containerProvider.Resolve<IRegionManager>().Regions.ContainsRegionWithName("CPRegionName"))
            {
                IRegion region = _containerProvider.Resolve<IRegionManager>().Regions["CPRegionName"];
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
            }
        }

        /// <summary>
        /// Keeps at most one view in CPRegionName by removing any existing first view before adding
        /// the new one; a null view just clears the region. The region must already be registered
        /// under that name.
        /// </summary>
        public void SetView(object view)
        {
            IRegion region = _containerProvider.Resolve<IRegionManager>().Regions["CPRegionName"];
            if (region.Views.Any())
            {
                region.Remove(region.Views.First());
            }

            if (view != null)
            {
                region.Add(view);
            }
        }
    }
}
