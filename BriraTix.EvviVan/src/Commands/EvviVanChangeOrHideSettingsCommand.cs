/*
 * Toggles the advanced EvviVan settings panel. If the panel on EvviVanViewModel is visible, it is
 * collapsed, its grid height is set to zero, the button caption is reset to the "AdvancedEllipsis"
 * message and the child window is moved to a top of 200. Otherwise an authentication view is
 * loaded into a child window, and IEvviVanUpdateViewCommand is stored as
 * IMessages.SelectedCommand. Before either branch, the configured "//password" value is read and
 * passed to DecodeRC4Hash. Exceptions are logged and not rethrown.
 */
using System;
using System.Windows;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.EvviVan.Commands
{
    public class EvviVanChangeOrHideSettingsCommand : IEvviVanChangeOrHideSettingsCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private IMessages MsgFile;

        public EvviVanChangeOrHideSettingsCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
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
                // MsgFile is resolved from the container on each call instead of being injected,
                // and it is resolved again in the else branch.
                MsgFile = _containerProvider.Resolve<IMessages>(); 
                EvviVanViewModel viewModel = vm as EvviVanViewModel;
                IAlgorithms objAlgorythms = _containerProvider.Resolve<IAlgorithms>();
                IQuatetroConfig sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
                IAuthenticate sisAuthentication = _containerProvider.Resolve<IAuthenticate>();
                var data=sisConfig.getConfigValue("//password");
                objAlgorythms.DecodeRC4Hash(sisAuthentication, data);
                // A null vm, or a vm that is not an EvviVanViewModel, falls through to the else
                // branch, so the authentication popup opens in that case too.
                if (viewModel != null && viewModel.IsChangeAlchemySettingVisible == Visibility.Visible)
                {
                    viewModel.IsChangeAlchemySettingVisible = Visibility.Collapsed;
                    viewModel.ChangeAlchemySettingControlsHeight = new GridLength(0);
                    viewModel.EvviVanBtnChangeSettings = MsgFile.getMessage("AdvancedEllipsis");
                    // The pattern match sets Top only when ChildWindow is a WPF Window. Any other
                    // value, including null, is left alone.
                    if (_containerProvider.Resolve<IMessages>().ChildWindow is Window win) win.Top = 200;
                }
                else
                {
                    IShowChildWindow showWindow = _containerProvider.Resolve<IShowChildWindow>();
                    IViewAuthentication objAuthentication = _containerProvider.Resolve<IViewAuthentication>();
                    // 200 and 360 go in the positions where AlchemyManagerSettingsViewCommand
                    // passes its height and width variables.
                    showWindow.InitializeChildWindow(_containerProvider, 200, 360, true, WindowStyle.None);
                    var authRegion = _regionManager.Regions["CPRegionName"];
                    MsgFile = _containerProvider.Resolve<IMessages>();
                    // Advanced is given the "ChangeSetting" text before the authentication view is
                    // loaded.
                    MsgFile.Advanced = MsgFile.getMessage("ChangeSetting");
                    objAuthentication.LoadAuthentication(authRegion, _containerProvider, true);
                    showWindow.PopupChildWindow(false);
                    // SelectedCommand is assigned after PopupChildWindow has been called.
                    MsgFile.SelectedCommand = _containerProvider.Resolve<IEvviVanUpdateViewCommand>();
                }


            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);

            }
        }
    }
}
