/*
 * Log4net pattern converter that writes the restart log file path: a LOGS folder under a data
 * directory read from the registry, with a file name stamped with the current date.
 */
using System;
using System.IO;
using Microsoft.Win32;


namespace Alchemy.RestartPlayerProcess
{
    internal class SpecialFolderPatternConverter : log4net.Util.PatternConverter
    {
        private const string LocalRoot = "HKEY_LOCAL_MACHINE\\" + "SOFTWARE\\" +
                                          "Alchemy Systems\\" +
                                          "QUATETRO\\";

        public override void Convert(TextWriter writer, object state)
        {
            var defaultPath = String.Format(@"{0}\Alchemy Systems\Quatetro\DATA", Environment.GetEnvironmentVariable("ProgramData"));
            // Falls back to the ProgramData default when the key or value is absent.
            var dataPath = Registry.GetValue(LocalRoot, "DataPath", defaultPath)?.ToString() ?? defaultPath;
            string folderPath = String.Format(@"{0}\LOGS\LogRestart_{1}.txt", dataPath, DateTime.Now.Date.ToString("dd-MMM-yyyy"));
            writer.Write(folderPath);
        }
    }
}
