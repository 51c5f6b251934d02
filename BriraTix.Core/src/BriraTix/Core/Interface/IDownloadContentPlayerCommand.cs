/*
 * A command that can also report whether the content player is downloading and can cancel that
 * download.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IDownloadContentPlayerCommand : ICommand
    {
        bool IsContentPlayerDownloading();
        void CancelDownload();
    }
}
