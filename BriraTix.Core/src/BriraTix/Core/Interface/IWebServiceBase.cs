namespace BriraTix.Core.Interface
{
    /// <summary>
    /// A web service download.
    /// </summary>
    public interface IWebServiceBase
    {
    }
}
