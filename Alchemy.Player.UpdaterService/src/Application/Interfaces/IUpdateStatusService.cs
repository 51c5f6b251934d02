/*
 * Declares one asynchronous call, without cancellation, that yields an UpdateStatus.
 */
using Alchemy.Player.UpdaterShared.Models;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IUpdateStatusService
{
    Task<UpdateStatus> GetStatusAsync();
}
