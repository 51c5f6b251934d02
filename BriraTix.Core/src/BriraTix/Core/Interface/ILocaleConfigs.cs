/*
 * Describes course configuration for one locale: the locale, name, reading level, audience, level,
 * count, duration, description, version and a non-generic Comps list. Values that look numeric,
 * such as Count and Duration, are stored as strings.
 */
using System.Collections;

namespace BriraTix.Core.Interface
{
    public interface ILocaleConfigs
    {
        ArrayList Comps { get; set; }
        string Locale { get; set; }
        string Name { get; set; }
        string ReadingLevel { get; set; }
        string Audience { get; set; }
        string Level { get; set; }
        string Count { get; set; }
        string Duration { get; set; }
        string Description { get; set; }
        string Version { get; set; }
    }
}
