/*
 * Declares fetching the content player as a string, with an overload that takes a BackgroundWorker
 * by reference.
 */
using System.ComponentModel;

namespace BriraTix.Core.Interface
{
    public interface IDownloadContentPlayer
    {
        string GetContentPlayer();
        string GetContentPlayer(ref BackgroundWorker backgroundWorker);
    }
}
