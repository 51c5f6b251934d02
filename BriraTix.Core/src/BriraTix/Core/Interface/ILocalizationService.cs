/*
 * Declares the current culture, a dictionary of languages, name lookup by language code, changing
 * the language by culture code and looking up a localized string for a message.
 */
using System.Collections.Generic;
using System.Globalization;

namespace BriraTix.Core.Interface
{
    public interface ILocalizationService
    {
        CultureInfo CurrentCulture { get; }
        IDictionary<string, string> GetLanguages();
        string GetLanguageName(string languageCode);
        void ChangeLanguage(string cultureCode);
        string GetLocalizedString(string message);
    }
}
