/*
 * Parses a three-part version string and orders versions by Major, then Minor, then Release. The
 * pattern accepts a dot or an underscore between parts, plus one optional leading underscore, so
 * "_4_10_2" and "4.10.2" both give 4.10.2. Input that does not match, including null, leaves all
 * three parts at 0.
 */
using System;
using System.Text.RegularExpressions;

namespace BriraTix.Core.Models;

public class Version : IComparable<Version>
{
  private static readonly Regex RgxVersion = new Regex("^_?([0-9]+)[_.]([0-9]+)[_.]([0-9]+)$", RegexOptions.Compiled);

  public Version(string versionStr)
  {
    var match = RgxVersion.Match(versionStr ?? string.Empty);
    if (!match.Success)
    {
      return;
    }

    Major = int.Parse(match.Groups[1].Value);
    Minor = int.Parse(match.Groups[2].Value);
    Release = int.Parse(match.Groups[3].Value);
  }

  public int Major { get; set; }

  public int Minor { get; set; }

  public int Release { get; set; }

  public int CompareTo(Version rhs)
  {
    var comparison = Major.CompareTo(rhs.Major);
    if (comparison != 0)
    {
      return comparison;
    }

    comparison = Minor.CompareTo(rhs.Minor);
    if (comparison != 0)
    {
      return comparison;
    }

    return Release.CompareTo(rhs.Release);
  }

  public override string ToString()
  {
    return $"{Major}.{Minor}.{Release}";
  }

  /// <summary>
  /// Hashing the formatted text keeps GetHashCode consistent with Equals, because versions that are
  /// equal under CompareTo print the same text.
  /// </summary>
  public override int GetHashCode()
  {
    return ToString().GetHashCode();
  }

  public override bool Equals(object obj)
  {
    return obj is Version version && CompareTo(version) == 0;
  }
}
