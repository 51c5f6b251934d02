/*
 * Declares one synchronous, argument-free call that supplies a base URL string.
 */
namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IUpdateMetadataService
{
    string GetBaseUrl();
}
