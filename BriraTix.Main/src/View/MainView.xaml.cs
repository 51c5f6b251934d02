/*
 * Code-behind for the main view. It uses the injected view model as its DataContext and opens the
 * view model's URL through the shell when the hyperlink is clicked. It also handles language
 * dropdown changes by asking the view model to confirm the new language.
 */
using BriraTix.Core.Interface;
using Prism.Regions;
using System.Windows.Controls;
using System.Windows.Navigation;
using BriraTix.Core;
using System.Diagnostics;

namespace BriraTix.Main.View
{
    /// <summary>
    /// Interação lógica para MainView.xam
    /// </summary>
    public partial class MainView : UserControl
    {
        private string _url = "";
        public MainView(IMainViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            // The URL is copied once at construction, so later changes to URLType are not seen by
            // the hyperlink handler.
            _url = viewModel.URLType;
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The hyperlink's own NavigateUri is ignored. An empty URL leaves the event unhandled.
            if (!string.IsNullOrEmpty(_url))
            {
                var psi = new ProcessStartInfo
                {
                    FileName = _url,
                    UseShellExecute = true
                };
                Process.Start(psi);
                e.Handled = true;
            }
        }

        private void LanguageDropdown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IMainViewModel mainViewModel = this.DataContext as IMainViewModel;
            bool showLanguageChangeModal = mainViewModel.IsSelectedLanguageDifferentFromConfigValue();
            if (showLanguageChangeModal)
            {
                mainViewModel.DisplayLanguageChangeConfirmationModal();
                // The check runs again after the modal returns. If the selection still differs
                // from the configured language, it is reset to the configured value.
                if (mainViewModel.IsSelectedLanguageDifferentFromConfigValue())
                {
                    mainViewModel.SetLanguageToConfigValue();
                }
            }
        }
    }
}
