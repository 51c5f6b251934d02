/*
 * Sets up a client for a REST URL, reporting success, and reads tunables by name.
 */
namespace BriraTix.Core.Interface
{
    public interface IRestService
    {
        bool CreateClient(string restUrl);
        string GetTunable(string tunable);
    }
}
