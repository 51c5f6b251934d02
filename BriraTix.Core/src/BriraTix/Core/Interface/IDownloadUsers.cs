/*
 * Declares fetching users, saving them from an XmlDocument and updating the user collections.
 */
using System.Xml;

namespace BriraTix.Core.Interface
{
    public interface IDownloadUsers : IWebServiceBase
    {
        void GetUsers();
        void SaveUsers(XmlDocument usersXmlDocument);
        void UpdateUserCollections();
    }
}
