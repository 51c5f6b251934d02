/*
 * A log4net pattern converter that writes a dated exception log file path. The converter's Option
 * names an Environment.SpecialFolder, parsed case-insensitively, whose path forms the default data
 * folder; a DataPath registry value replaces that folder when present.
 */
using log4net.Util;
using Microsoft.Win32;
using System;
using System.IO;

namespace BriraTix.Shell.Model
{
    public class SpecialFolderPatternConverter : PatternConverter
    {
        public override void Convert(TextWriter writer, object state)
        {
            string defaultPath = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), Option, true));
            string defaultValue = defaultPath + @"\Alchemy Systems\Quatetro\DATA";
            string dataPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO\",
                     "DataPath", defaultValue) ?? defaultValue;
            // The date uses the current culture's month abbreviation, so the file name changes
            // each day and with the culture.
            string regValue = dataPath + @"\LOGS\LogException_" + DateTime.Now.Date.ToString("dd-MMM-yyyy") + ".txt";
            writer.Write(regValue);
        }
    }
}
