/*
 * Declares checking a file against an MD5 path and downloading a URL to an output path
 * asynchronously, with cancellation by token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BriraTix.Core.Interface
{
    public interface IDownloadService
    {
        bool IsValid(string path, string md5Path);
        Task<bool> DownloadFileAsync(string url, string outputPath, CancellationToken cancelToken);
    }
}
