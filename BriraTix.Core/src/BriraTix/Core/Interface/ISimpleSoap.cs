/*
 * Holds the address, identity, proxy and timeout settings for a SOAP exchange, with two ICommand
 * slots. Beside them sit the calls that post a request, build its XML body and look up the MAC
 * address.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Settings of the SOAP web service and the call that posts to it.
    /// </summary>
    public interface ISimpleSoap
    {
        string WebserviceHandle { get; set; }
        /// <summary>
        /// This is the only string setting with no setter, so callers can read it but never assign
        /// it.
        /// </summary>
        string Protocol { get; }
        string Url { get; set; }
        string WebserviceUrl { get; set; }
        string Decoding { get; set; }
        string Worksite { get; set; }
        string UserID { get; set; }
        string Password { get; set; }
        string MacAddress { get; set; }
        string MachineName { get; set; }
        string OperatingSystem { get; set; }
        string QuatetroVersion { get; set; }
        string WebserviceVersion { get; set; }
        string Proxy { get; set; }
        string ProxyPort { get; set; }
        string ProxyUserID { get; set; }
        string ProxyPassword { get; set; }
        /// <summary>
        /// Both timeouts are ints. PostSoap takes its own timeout argument, so the caller decides
        /// which value to pass.
        /// </summary>
        int DownloadTimeout { get; set; }
        int UploadTimeout { get; set; }
        string QuatetroRoleToken { get; set; }
        ICommand InvokingCommand { get; set; }
        ICommand NextCommandToExecute { get; set; }
        /// <summary>
        /// Takes the url and data as arguments instead of reading Url or WebserviceUrl, and returns
        /// the response as a string.
        /// </summary>
        string PostSoap(string url, string data, int timeout);
        string BuildSoapXML();
        string GetMACAddress();
    }
}
