/*
 * Exposes the shell's settings as typed properties over the string-keyed store of
 * ApplicationSettingsBase, through one shared, synchronized instance. Each getter casts this[name]
 * to its declared type, and the DefaultSettingValue text is converted to that type when no value
 * is stored, for example "PublisherThread" to ThreadOption.PublisherThread. Only the user-scoped
 * settings have setters.
 */
namespace BriraTix.Shell.Properties
{
    /// <summary>
    /// The player's settings: application scope from BriraTix.Shell.dll.config, user scope from the
    /// user's user.config (written by Save). The defaults apply where neither file holds a value.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Made once when the type is first used; Synchronized wraps it so that threads can share
        /// the one instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AppendToLogfile
        {
            // Application scoped and get-only, as are LogCategory and ThreadOption.
            get { return ((bool)(this["AppendToLogfile"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Info")]
        public global::BriraTix.Core.Interface.Category LogCategory
        {
            // The text "Info" is converted to the Category value of that name.
            get { return ((global::BriraTix.Core.Interface.Category)(this["LogCategory"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PublisherThread")]
        public global::Prism.Events.ThreadOption ThreadOption
        {
            get { return ((global::Prism.Events.ThreadOption)(this["ThreadOption"])); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Fullscreen
        {
            // User scoped: a set changes the in-memory value and Save writes it to the user's
            // file.
            get { return ((bool)(this["Fullscreen"])); }
            set { this["Fullscreen"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Expender
        {
            get { return ((bool)(this["Expender"])); }
            set { this["Expender"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Pl_ShowAdvanced
        {
            get { return ((bool)(this["Pl_ShowAdvanced"])); }
            set { this["Pl_ShowAdvanced"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsLanguageChanged
        {
            get { return ((bool)(this["IsLanguageChanged"])); }
            set { this["IsLanguageChanged"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en-US")]
        public string LoginLocale
        {
            // Defaults to the text "en-US" when no user value is stored.
            get { return ((string)(this["LoginLocale"])); }
            set { this["LoginLocale"] = value; }
        }
    }
}
