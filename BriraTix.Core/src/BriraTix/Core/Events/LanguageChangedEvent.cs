using Prism.Events;
using System.Globalization;

namespace BriraTix.Core.Events;

/// <summary>
/// Event raised when the system Locale (language) has been changed.
/// </summary>
public class LanguageChangedEvent : PubSubEvent<CultureInfo>
{
}
