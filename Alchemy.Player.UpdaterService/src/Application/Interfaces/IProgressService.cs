/*
 * Declares reporting progress as an integer percent and reading it back as a ProgressModel.
 */
using Alchemy.Player.UpdaterShared.Models;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IProgressService
{
    ProgressModel GetProgress();
    void ReportProgress(int percent);
}
