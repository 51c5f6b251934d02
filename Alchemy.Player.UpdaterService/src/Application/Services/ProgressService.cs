/*
 * Holds the most recently reported percentage in one field and returns a new ProgressModel
 * carrying it each time progress is read.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Models;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class ProgressService : IProgressService
    {
        private int _percent;

        public ProgressModel GetProgress() => new() { Percent = _percent };

        public void ReportProgress(int percent) => _percent = percent;
    }
}
