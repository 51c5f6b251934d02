/*
 * One course language: its locale code, full display name and version string.
 */
namespace BriraTix.Core.Interface;

public interface ICourseLocale
{
    string Locale { get; set; }
    string LocaleFullName { get; set; }
    string Version { get; set; }
}
