using System;
using System.IO;
using BriraTix.Core.Interface;
using Microsoft.Win32;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// The player's installation values, written by its installer under
    /// HKLM\SOFTWARE\Alchemy Systems\QUATETRO. Each value is read when asked for, so a change is
    /// seen by the next read. The folders are the ...Path values (DataLocation is DataPath); the
    /// versions and the manager token are the values of the same name.
    /// </summary>
    public class GetRegistry : IQuatetroRegistry
    {
        public const string QuatetroKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO";
        private const string WindowsVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        private static readonly string DefaultDataLocation =
            Environment.GetEnvironmentVariable("ProgramData") + @"\Alchemy Systems\Quatetro\DATA";

        private readonly ICustomLogger _customLogger;

        /// <summary>
        /// The logger may be null; read failures are then not logged.
        /// </summary>
        public GetRegistry(ICustomLogger customLogger)
        {
            _customLogger = customLogger;
        }

        public string DataLocation => Read("DataPath", DefaultDataLocation);
        public string ClientMediaLocation => Read("ClientMediaPath");
        public string ModuleLocation => Read("ModulePath");
        public string QuatetroLocation => Read("QuatetroPath");
        public string PlayerVersion => Read("PlayerVersion");
        public string ModuleVersion => Read("ModuleVersion");
        public string TemplatesVersion => Read("TemplatesVersion");
        public string Version => Read("Version");
        public string ManagerQuatetroToken => Read("ManagerQuatetroToken");

        /// <summary>
        /// The Windows edition and build, for example "Windows 10 Pro 19045"; the runtime's OS
        /// description when the registry cannot be read.
        /// </summary>
        public static string GetWindowsVersion()
        {
            try
            {
                var product = Registry.GetValue(WindowsVersionKey, "ProductName", null)?.ToString();
                var build = Registry.GetValue(WindowsVersionKey, "CurrentBuildNumber", null)?.ToString();
                if (!string.IsNullOrEmpty(product))
                {
                    return string.IsNullOrEmpty(build) ? product : product + " " + build;
                }
            }
            catch (Exception)
            {
                // fall back below
            }

            return Environment.OSVersion.VersionString;
        }

        private string Read(string valueName, string defaultValue = "")
        {
            try
            {
                return Registry.GetValue(QuatetroKey, valueName, defaultValue)?.ToString() ?? defaultValue;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException ||
                                       ex is System.Security.SecurityException || ex is PlatformNotSupportedException)
            {
                _customLogger?.LogException(ex);
                return defaultValue;
            }
        }
    }
}
