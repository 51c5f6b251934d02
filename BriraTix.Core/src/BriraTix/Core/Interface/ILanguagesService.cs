/*
 * Maps language codes to display names, singly or all together.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface ILanguagesService
    {
        IDictionary<string, string> GetLanguages();

        string GetLanguageName(string languageCode);
    }
}
