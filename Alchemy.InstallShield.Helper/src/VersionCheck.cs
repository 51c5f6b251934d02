/*
 * Decides whether to block an upgrade by comparing the first dotted number in a version string
 * with a minimum version. For example, "v3.2.1" against "3.5" gives 3.2.1 < 3.5, so the result is
 * true. Parse failures are logged and return false.
 */
using System;
using System.Text.RegularExpressions;

namespace Alchemy.InstallShield.Helper
{
    public class VersionCheck
    {
        public bool BlockUpgrade(string versionNumber, string minVersion)
        {
            try
            {
                var psExecVersionRegex = new Regex(@"\d+(\.\d+)+");
                var currentVersion = new Version(psExecVersionRegex.Match(versionNumber).Value);
                var expectedMinVersion = new Version(minVersion);

                return currentVersion.CompareTo(expectedMinVersion) < 0;
            }
            catch (Exception exception)
            {
                EventLogging.LogException(exception.Message);

                return false;
            }
        }
    }
}
