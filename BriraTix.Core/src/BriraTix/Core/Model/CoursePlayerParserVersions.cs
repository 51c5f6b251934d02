/*
 * Settable pair of version strings, kept as given with no parsing or validation.
 */
namespace BriraTix.Core.Model;

public class CoursePlayerParserVersions
{
  public string CoursePlayerVersion { get; set; }

  public string CourseParserVersion { get; set; }
}
