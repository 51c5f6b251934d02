/*
 * Declares one call that returns analytics as a dictionary of string keys and values.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IGatherAnalyticsService
    {
        Dictionary<string, string> GetAnalytics();
    }
}
