/*
 * View model contract that switches between loading, success and failure states, handles closing
 * and links a worker Thread.
 */
using System.Threading;

namespace BriraTix.Core.Interface
{
    public interface IDownloadZipRecordsViewModel
    {
        void OnClose();
        void SetLoading();
        void SetSuccess();
        void SetFailure();
        void LinkThread(Thread t);
    }
}
