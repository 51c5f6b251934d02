// Plain stand-in for the Windows registry (Microsoft.Win32.Registry.GetValue/SetValue on full key
// names), used by the updater service where the OS has no registry. Values are kept as text in an
// ini-style file, one section per key:
//
//   [HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO]
//   ApplicationPath=/opt/quatetro
//   PlayerVersion=8.4.0
//
// Key names compare without case and without a trailing backslash. The file is read on every call,
// so it may be edited while the service runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alchemy.Player.UpdaterShared.Interfaces;

namespace FileRegistry
{
    public class FileRegistryWrapper : IRegistryWrapper
    {
        private readonly object _lock = new object();

        public FileRegistryWrapper(string filePath)
        {
            FilePath = Path.GetFullPath(filePath);
        }

        public string FilePath { get; }

        /// <summary>
        /// As Registry.GetValue: null when the key is missing, defaultValue when only the value is.
        /// </summary>
        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            if (string.IsNullOrWhiteSpace(keyName) || string.IsNullOrWhiteSpace(valueName))
                throw new ArgumentException("Registry keyName and valueName must be provided.");

            lock (_lock)
            {
                var keys = Load();
                if (!keys.TryGetValue(Normalize(keyName), out var values))
                    return null;
                return values.TryGetValue(valueName, out var value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// As Registry.SetValue: creates the key when missing; the value is stored as its text.
        /// </summary>
        public void SetValue(string keyName, string valueName, object value)
        {
            if (string.IsNullOrWhiteSpace(keyName) || string.IsNullOrWhiteSpace(valueName) || value == null)
                throw new ArgumentException("Registry keyName, valueName, and value must be provided.");

            lock (_lock)
            {
                var keys = Load();
                var key = Normalize(keyName);
                if (!keys.TryGetValue(key, out var values))
                    keys[key] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                values[valueName] = value.ToString();

                var lines = keys.SelectMany(k => new[] { $"[{k.Key}]" }.Concat(k.Value.Select(v => $"{v.Key}={v.Value}")));
                File.WriteAllLines(FilePath, lines);
            }
        }

        private Dictionary<string, Dictionary<string, string>> Load()
        {
            var keys = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(FilePath))
                return keys;

            Dictionary<string, string> current = null;
            foreach (var raw in File.ReadAllLines(FilePath))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var key = Normalize(line.Substring(1, line.Length - 2));
                    if (!keys.TryGetValue(key, out current))
                        keys[key] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (current != null && line.IndexOf('=') > 0)
                {
                    var at = line.IndexOf('=');
                    current[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
                }
            }
            return keys;
        }

        private static string Normalize(string keyName) => keyName.Trim().TrimEnd('\\');
    }
}
