/*
 * Gives each test an empty folder of its own under the temp path, with a random name. Write
 * creates any missing subfolders before writing a file, and Dispose deletes the whole tree.
 */
using System;
using System.IO;

namespace BriraTix.Tests.Libs
{
    /// <summary>A folder under the system temp folder, removed with everything in it on Dispose.</summary>
    internal sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits without hyphens, so every instance gets
        /// a new folder name.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "brtx-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        public string Combine(params string[] parts) => System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));

        public string Write(string relativePath, string text)
        {
            var file = Combine(relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // The existence check keeps a second Dispose, or a folder already removed, from
            // throwing.
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }
}
