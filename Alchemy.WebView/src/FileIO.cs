using System.IO;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView;

/// <summary>
/// Reads and writes the parsed course cache (config.json) as text.
/// </summary>
public class FileIO : IFileIO
{
    /// <summary>
    /// Returns null when the file is absent, which tells the caller the course must be parsed.
    /// </summary>
    public string Read(string path) => File.Exists(path) ? File.ReadAllText(path) : null;

    /// <summary>
    /// Creates the folders on the way (such as locale\&lt;locale&gt;\xml\) before writing.
    /// </summary>
    public void Write(string path, string data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, data);
    }
}
