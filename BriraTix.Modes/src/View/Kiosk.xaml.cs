/*
 * Hosts the kiosk screen with its injected view model as the DataContext. Once loaded, it starts
 * the view model's course download and update work. Key presses in the name box go to the view
 * model, and focus or mouse-down on marked inputs opens the virtual keyboard helper.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Modes.View
{
    public partial class Kiosk : UserControl
    {
        private readonly IKioskViewModel _viewModel;
        private readonly IContainerProvider _containerProvider;

        public Kiosk(IKioskViewModel viewModel, IContainerProvider containerProvider)
        {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
            _containerProvider = containerProvider;
            // The startup calls wait for Loaded rather than running in the constructor. WPF can
            // raise Loaded again when the control is re-attached, which repeats them.
            Loaded += Kiosk_Loaded;
        }

        private void Kiosk_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The tunable check runs first, then both commands are executed with a null parameter,
            // in this order.
            _viewModel.CheckTunableForAutomaticCourseDownloads();
            _viewModel.StartUpdateDownloaderCommand.Execute(null);
            _viewModel.StartAutomaticCourseUpdatesCommand.Execute(null);
        }

        private void nameBox_KeyDown(object sender, KeyEventArgs e)
        {
            _viewModel.CheckFacilitatorRequired(e);
        }

        private void ShowVirtualKeyboard_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }

        /// <summary>
        /// Mouse-down calls the same helper as GotFocus, so clicking an already focused box still
        /// reaches it.
        /// </summary>
        private void ShowVirtualKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }
    }
}
