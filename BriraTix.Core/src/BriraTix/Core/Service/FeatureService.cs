/*
 * Process-wide static feature switches. All three known keys start enabled, and two of them can be
 * changed at runtime, which overwrites the shared dictionary in place.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Service;

public static class FeatureService
{
  private static readonly Dictionary<string, bool> _featureAvailability = new Dictionary<string, bool>()
  {
    { Keys.PiiEncryption, true },
    { Keys.AutomaticDownload, true },
    { Keys.DualLangaugePlaybookCourses, true }
  };

  public static class Keys
  {
    public static readonly string PiiEncryption = nameof(PiiEncryption);
    public static readonly string AutomaticDownload = nameof(AutomaticDownload);
    public static readonly string DualLangaugePlaybookCourses = nameof(DualLangaugePlaybookCourses);
  }

  public static bool IsFeatureEnabled(string featureKey)
  {
    // Unknown keys count as enabled: for a key not in the dictionary, ContainsKey fails and the
    // method returns true.
    return !_featureAvailability.ContainsKey(featureKey) || _featureAvailability[featureKey];
  }

  public static void ToggleDualLangaugePlaybookCourses(bool newValue)
  {
    _featureAvailability[Keys.DualLangaugePlaybookCourses] = newValue;
  }

  public static void ToggleManagerTokenForAutomaticDownload(bool newValue)
  {
    _featureAvailability[Keys.AutomaticDownload] = newValue;
  }
}
