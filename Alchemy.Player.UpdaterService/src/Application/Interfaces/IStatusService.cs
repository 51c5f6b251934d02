/*
 * Declares one synchronous call that returns a ServiceStatusModel, taking no arguments.
 */
using Alchemy.Player.UpdaterShared.Models;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IStatusService
{
    ServiceStatusModel GetStatus();
}
