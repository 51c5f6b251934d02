/*
 * A string language map, a selection, and an Applied event carrying a string.
 */
using System;
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IShowLanguageListViewModel
    {
        event Action<string> Applied;
        IDictionary<string, string> Languages { get; }
        string SelectedLanguage { get; set; }
    }
}
