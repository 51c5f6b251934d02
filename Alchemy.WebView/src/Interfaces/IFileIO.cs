/*
 * Reads and writes whole text files by path.
 */
namespace Alchemy.WebView.Interfaces;

public interface IFileIO
{
    string Read(string path);
    void Write(string path, string data);
}
