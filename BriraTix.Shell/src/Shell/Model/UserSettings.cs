/*
 * Reads and writes three per-user flags and the login locale in the application's Settings.Default
 * store. Each setter saves straight away, so a change survives a restart without a separate save
 * call.
 */
using BriraTix.Core.Interface;
using BriraTix.Shell.Properties;

namespace BriraTix.Shell.Model
{
    public class UserSettings : IUserSettings
    {
        public bool GetPlShowAdvancedState()
        {
            return Settings.Default.Pl_ShowAdvanced;
        }

        public void SetPlShowAdvancedState(bool plShowAdvancedState)
        {
            Settings.Default.Pl_ShowAdvanced = plShowAdvancedState;
            // Save writes all pending settings, not just the one set here.
            Settings.Default.Save();
        }

        public bool GetIsLanguageChanged()
        {
            return Settings.Default.IsLanguageChanged;
        }

        public void SetIsLanguageChanged(bool isLanguageChanged)
        {
            Settings.Default.IsLanguageChanged = isLanguageChanged;
            Settings.Default.Save();
        }

        public bool GetExpanderState()
        {
            // The expander state is stored under the setting named Expender.
            return Settings.Default.Expender;
        }

        public void SetExpanderState(bool expanderState)
        {
            Settings.Default.Expender = expanderState;
            Settings.Default.Save();
        }

        public string GetLoginLocale()
        {
            return Settings.Default.LoginLocale;
        }

        public void SetLoginLocale(string locale)
        {
            Settings.Default.LoginLocale = locale;
            Settings.Default.Save();
        }
    }
}
