using System.Threading;
using System.Threading.Tasks;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Finds the installed, pending and served versions of one update payload.
    /// </summary>
    public interface IVersionService
    {
        string UrlPath { get; }
        Task<UpdateVersionInfo> GetLatestVersion(CancellationToken cancelToken);
        Task<UpdateVersionInfo> GetLatestVersion(string baseUrl, CancellationToken cancelToken);
        Task<bool> IsLaterVersionAvailable(string baseUrl, CancellationToken cancelToken);
    }
}
