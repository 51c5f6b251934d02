using System.Threading;
using System.Threading.Tasks;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Fetches one update payload (its file list under one URL path) into the pending folder.
    /// </summary>
    public interface IUpdateWorker
    {
        /// <summary>
        /// True when the update host offers a later version than the one installed.
        /// </summary>
        Task<bool> IsUpdateAvailable(string baseUrl, CancellationToken cancelToken);

        /// <summary>
        /// Downloads every file of the payload into the pending folder and checks it; false when
        /// a file fails to download or the payload is not valid.
        /// </summary>
        Task<bool> Download(string baseUrl, CancellationToken cancelToken);
    }
}
