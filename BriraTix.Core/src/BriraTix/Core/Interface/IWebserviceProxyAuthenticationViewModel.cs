namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The proxy credentials prompt.
    /// </summary>
    public interface IWebserviceProxyAuthenticationViewModel
    {
        string ProxyUserID { get; set; }
        string ProxyPassword { get; set; }
    }
}
