/*
 * A language picker window for the sign-in setup screen. While it is open it dims and disables the
 * setup window. It highlights the panel of the pending choice, and on Apply it turns that choice
 * into a locale, applies and saves it, then refreshes the setup window's text. Every close is
 * intercepted so the window is only hidden and the setup window is restored. The pending choice
 * lives in one field that the panel handlers write and the highlight and Apply logic read.
 */
using BriraTix.Core.Interface;
using Microsoft.Win32;
using Prism.Ioc;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BriraTix.Facilitator.View
{
    /// <summary>
    /// Interaction logic for FacilitatorLoginLangauge.xaml
    /// </summary>
    public partial class FacilitatorLoginLangauge : Window
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger logger = null;
        private readonly ITokenManager tokenManager = null;

        /// <summary>
        /// The setup window that is dimmed while this picker is shown; the Closing handler restores
        /// it and Apply asks it to redraw its text.
        /// </summary>
        FacilitatorLoginSetup facilitatorLoginSetup = null;
        IUserSettings userSettings = null;
        /// <summary>
        /// The pending selection, held as a display name. It starts at the active locale and
        /// reaches the token manager only on Apply, so Cancel leaves the applied locale untouched.
        /// </summary>
        string currentFullLocaleName = null;

        public FacilitatorLoginLangauge(IContainerProvider containerProvider, ICustomLogger _customLogger, ITokenManager _tokenManager, IUserSettings _userSettings, FacilitatorLoginSetup _facilitatorLoginSetup)
        {
            InitializeComponent();
         
            _containerProvider = containerProvider;
            logger = _customLogger;
            tokenManager = _tokenManager;
            facilitatorLoginSetup = _facilitatorLoginSetup;
            userSettings = _userSettings;
            // Seeded from the active locale so the first highlight matches the language already in
            // use.
            currentFullLocaleName = tokenManager.GetLocaleFullName();

            // Disabling and dimming the setup window makes this picker behave like a modal over it
            // until the Closing handler undoes all three settings.
            facilitatorLoginSetup.IsEnabled = false;
            facilitatorLoginSetup.Opacity = .4;
            facilitatorLoginSetup.Topmost = false;

            // Runs after currentFullLocaleName is set, because the highlight step reads that
            // field.
            UpdateUi();
            Closing += LangaugeWindow_Closing;
            // Set after the setup window's Topmost is cleared so this picker stays above it.
            Topmost = true;
        }

        /// <summary>
        /// Cancel, Apply and the title bar all end here. Cancelling the close keeps the window
        /// object alive and only hides it, and the setup window is re-enabled, undimmed and made
        /// topmost again in every case.
        /// </summary>
        private void LangaugeWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            facilitatorLoginSetup.Opacity = 1;
            facilitatorLoginSetup.IsEnabled = true;
            facilitatorLoginSetup.Topmost = true;

            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        /// <summary>
        /// The labels come from the token manager's setup translations, so they follow the locale
        /// active when this runs, not the pending choice.
        /// </summary>
        private void UpdateUi()
        {
            Title = tokenManager.GetSetupLocaleTranslation("ChooseLanguage");
            ApplyButton.Content = tokenManager.GetSetupLocaleTranslation("Apply");
            CancelButton.Content = tokenManager.GetSetupLocaleTranslation("Cancel");
            SetSelectedBackground();
        }

        /// <summary>
        /// All nine panels are reset to white before one is highlighted, so exactly one panel is
        /// coloured after each call. For example, "Français (Canada)" colours only
        /// CanadaLocalePanel.
        /// </summary>
        private void SetSelectedBackground()
        {
            UnitedStatesLocalePanel.Background = new SolidColorBrush(Colors.White);
            UnitedKingdomLocalePanel.Background = new SolidColorBrush(Colors.White);
            EstadosUnidosLocalePanel.Background = new SolidColorBrush(Colors.White);
            CanadaLocalePanel.Background = new SolidColorBrush(Colors.White);
            BrazilLocalePanel.Background = new SolidColorBrush(Colors.White);
            MexicoLocalePanel.Background = new SolidColorBrush(Colors.White);
            DeutschlandLocalePanel.Background = new SolidColorBrush(Colors.White);
            FranceLocalePanel.Background = new SolidColorBrush(Colors.White);
            ThaiLocalePanel.Background = new SolidColorBrush(Colors.White);

            // The match is an exact string comparison. Any name not listed, including null, falls
            // through to the default branch.
            switch (currentFullLocaleName)
            {
                case "English (United Kingdom)":
                    UnitedKingdomLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Español (Estados Unidos)":
                    EstadosUnidosLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Français (Canada)":
                    CanadaLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Deutsch (Deutschland)":
                    DeutschlandLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Português (Brazil)":
                    BrazilLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Français (France)":
                    FranceLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "Español (México)":
                    MexicoLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                case "ภาษาไทย (ประเทศไทย)":
                    ThaiLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;

                // The United States name shares the default branch, so an unknown locale name
                // still highlights the United States panel.
                case "English (United States)":
                default:
                    UnitedStatesLocalePanel.Background = new SolidColorBrush(Color.FromRgb(227, 242, 253));
                    break;
            }
        }

        /// <summary>
        /// Nothing is applied here; the Closing handler hides the window and re-enables the setup
        /// window.
        /// </summary>
        private void CancellButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            Close();
        }

        /// <summary>
        /// The locale is set on the token manager before the setup window's UpdateUi runs, so its
        /// translations use the new language. Saving it through SetLoginLocale lets the setup
        /// window's Setup restore it on its next construction.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            string locale = tokenManager.GetLocaleFromFullName(currentFullLocaleName);
            tokenManager.SetLocale(locale);
            userSettings.SetLoginLocale(locale);
            facilitatorLoginSetup.UpdateUi();
            Visibility = Visibility.Hidden;
            Close();
        }

        /// <summary>
        /// Each panel handler only changes the pending name and repaints the highlight; nothing is
        /// applied until Apply.
        /// </summary>
        private void UnitedStatesLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // These strings must match the case labels in SetSelectedBackground exactly; otherwise
            // the highlight falls back to the United States panel.
            currentFullLocaleName = "English (United States)";
            SetSelectedBackground();
        }

        private void UnitedKingdomLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "English (United Kingdom)";
            SetSelectedBackground();
        }

        private void EstadosUnidosLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Español (Estados Unidos)";
            SetSelectedBackground();
        }

        private void CanadaLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Français (Canada)";
            SetSelectedBackground();
        }

        private void DeutschlandLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Deutsch (Deutschland)";
            SetSelectedBackground();
        }

        private void MexicoLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Español (México)";
            SetSelectedBackground();
        }
        private void FranceLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Français (France)";
            SetSelectedBackground();
        }

        private void BrazilLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "Português (Brazil)";
            SetSelectedBackground();
        }

        private void ThaiLocalePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            currentFullLocaleName = "ภาษาไทย (ประเทศไทย)";
            SetSelectedBackground();
        }
    }
}
