/*
 * SignalR hub that declares no methods, so clients get only Hub's built-in connection handling.
 */
using Microsoft.AspNetCore.SignalR;

namespace Alchemy.Player.UpdaterService.Hubs
{
    public class UpdateNotificationHub : Hub
    {

    }
}
