namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The footer status of the web service connection.
    /// </summary>
    public interface IWebserviceWeldaRexStatusViewModel
    {
        bool isProxyConnected { get; }
        bool isRemoteServer { get; }
        bool? Internet { get; set; }
        bool CheckNetConnectivity();
    }
}
