/*
 * Declares bool-returning client creation from a URL and string lookup of a named tunable.
 */
namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IRestService
{
    bool CreateClient(string restUrl);
    string GetTunable(string tunable);
}
