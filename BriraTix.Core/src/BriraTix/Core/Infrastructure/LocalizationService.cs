/*
 * Tracks and switches the UI language of the calling thread. A fixed table maps supported culture
 * codes to their names in their own language. Switching a language sets both cultures of the
 * current thread and then publishes a language-changed event. String lookups go through the
 * messages service, keyed by the current UI culture name.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using Prism.Events;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace BriraTix.Core.Infrastructure
{
    public class LocalizationService : ILocalizationService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IMessages _msgSvc;
        public LocalizationService(IEventAggregator eventAggreagor, IMessages msgSvc)
        {
            _eventAggregator = eventAggreagor;
            _msgSvc = msgSvc;
        }

        private static readonly IDictionary<string, string> LanguageTranslations = new Dictionary<string, string>
        {
            {"de-DE", "Deutsche (Deutschland)"},
            {"en-US", "English (United States)"},
            {"es-US", "Español (Estados Unidos)"},
            {"es-MX", "Español (México)"},
            {"fr-CA", "Français (Canada)"}, 
            {"fr-FR", "Français (France)"}, 
            {"pt-BR", "Português (Brasil)"}, 
            {"th-TH", "ภาษาไทย (ประเทศไทย)"},
        };

        public CultureInfo CurrentCulture => Thread.CurrentThread.CurrentUICulture;

        public IDictionary<string, string> GetLanguages()
        {
            return LanguageTranslations;
        }

        public string GetLanguageName(string languageCode)
        {
            // Codes not in the table give an empty string rather than an exception, and lookups
            // are case-sensitive because the dictionary uses the default comparer.
            return LanguageTranslations.TryGetValue(languageCode, out var languageNames) ? languageNames : string.Empty;
        }

        public void ChangeLanguage(string cultureCode)
        {
            // The CultureInfo constructor throws on a name it does not know, so in that case
            // nothing is changed or published.
            var cultureInfo = new CultureInfo(cultureCode);
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            // The event is published only after both cultures are set, so subscribers see the new
            // culture on this thread.
            _eventAggregator.GetEvent<LanguageChangedEvent>().Publish(cultureInfo);
        }

        public string GetLocalizedString(string value)
        {
            // Uses the UI culture name, such as "fr-CA", so results follow the last ChangeLanguage
            // call on this thread.
            return _msgSvc.getMessage(value, Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
