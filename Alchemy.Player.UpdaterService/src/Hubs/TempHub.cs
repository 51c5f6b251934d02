/*
 * Empty class with a no-argument constructor; it does not derive from SignalR Hub.
 */
using Microsoft.AspNetCore.SignalR;

namespace Alchemy.Player.UpdaterService.Hubs
{
    public class TempHub
    {
        public TempHub()
        {
            
        }
    }
}
