/*
 * An empty class with only a parameterless constructor and no state.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;

namespace Alchemy.Player.UpdaterService.Workers
{
    public class TempWorker
    {
        public TempWorker()
        {
        }


    }
}
