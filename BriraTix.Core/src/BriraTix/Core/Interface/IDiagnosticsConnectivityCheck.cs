/*
 * Declares connectivity checks over HTTPS, through a proxy, by name lookup, trace route and ping,
 * each returning its result as a string. It also declares cleanup and reading a text file into a
 * StringBuilder.
 */
using System.Text;

namespace BriraTix.Core.Interface
{
    public interface IDiagnosticsConnectivityCheck
    {
        string CheckHttpsConnectivity();
        string CheckNsLookupConnectivity();
        string CheckTracertConnectivity();
        string CheckPingConnectivity();
        void DisposeAllObjects();
        string CheckHttpsProxyConnectivity();
        StringBuilder ReadFromTextFile();
    }
}
