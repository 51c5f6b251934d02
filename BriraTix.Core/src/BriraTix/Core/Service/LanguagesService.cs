/*
 * Answers language lookups from one fixed static table of seven culture codes and their display
 * names.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service
{
    public class LanguagesService : ILanguagesService
    {
        private static readonly IDictionary<string, string> LanguageTranslations =
            new Dictionary<string, string>
            {
                {"de-DE", "Deutsche (Deutschland)"},
                {"en-US", "English (United States)"},
                {"es-US", "Español (Estados Unidos)"},
                {"es-MX", "Español (México)"},
                {"fr-CA", "Français (Canada)"},
                {"fr-FR", "Français (France)"},
                {"pt-BR", "Portuguêsa (Brasil)"}
            };

        /// <summary>
        /// Hands back the shared static dictionary itself, so every caller sees the same object.
        /// </summary>
        public IDictionary<string, string> GetLanguages()
        {
            return LanguageTranslations;
        }

        public string GetLanguageName(string languageCode)
        {
            string result;
            // Unknown or differently cased codes yield an empty string: "fr-CA" gives "Français
            // (Canada)", "fr-ca" gives "".
            return LanguageTranslations.TryGetValue(languageCode, out result) ? result : string.Empty;
        }
    }
}
