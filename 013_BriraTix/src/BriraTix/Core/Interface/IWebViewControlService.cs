using Alchemy.WebView.Models;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Drives the course player inside the web view.
    /// </summary>
    public interface IWebViewControlService
    {
        bool UnPauseCourse();
        bool UpdateUser(string userId, UserPropertiesModel userPropertiesModel);
    }
}
