using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Downloads the learners of the worksite from the server (SOAP &lt;Students /&gt;), stores them
    /// and refills the user lists from the database.
    /// </summary>
    public class DownloadUsers : IDownloadUsers
    {
        private readonly ISimpleSoap _ws;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly IDbUser _dbUser;
        private readonly ObservableCollection<IDbUser> _userList;
        private readonly ObservableCollection<IDbUser> _manageUserList;
        private readonly INetConnection _netConnection;

        public DownloadUsers(ISimpleSoap ws, IQuatetroConfig quatetroConfig, ICustomLogger customLogger,
            IQuatetroRegistry quatetroRegistry, IDbUser dbUser, ObservableCollection<IDbUser> userList,
            ObservableCollection<IDbUser> manageUserList, INetConnection netConnection)
        {
            _ws = ws;
            _quatetroConfig = quatetroConfig;
            _customLogger = customLogger;
            _quatetroRegistry = quatetroRegistry;
            _dbUser = dbUser;
            _userList = userList;
            _manageUserList = manageUserList;
            _netConnection = netConnection;
        }

        /// <summary>
        /// Without a connection nothing happens. A server error or fault is logged and leaves the
        /// stored learners and the lists as they were.
        /// </summary>
        public void GetUsers()
        {
            if (!_netConnection.CheckNetConnectivity())
            {
                _quatetroConfig.IsConnectedToInternet = false;
                _customLogger.Log("QUATETRO tracker -- Download Users skipped, no connection to " + _ws.Url, Category.Info, Priority.Medium);
                return;
            }

            _ws.WebserviceHandle = "<Students />";
            var soapResponse = _ws.PostSoap(_ws.WebserviceUrl, _ws.BuildSoapXML(), _ws.DownloadTimeout);
            if (soapResponse.Contains("ERROR:\n"))
            {
                _quatetroConfig.IsConnectedToInternet = false;
                _customLogger.Log("QUATETRO tracker -- Download Users failed: " + soapResponse, Category.Exception, Priority.High);
                return;
            }

            // Control characters are dropped and each Worksite value is decoded and escaped again,
            // as the sync commands do, so raw and entity-encoded names both parse.
            var response = new string(soapResponse.Where(c => !char.IsControl(c)).ToArray());
            response = Regex.Replace(response, "<Worksite>(.*?)</Worksite>",
                match => "<Worksite>" + SecurityElement.Escape(WebUtility.HtmlDecode(match.Groups[1].Value)) + "</Worksite>");

            var usersXmlDocument = new XmlDocument();
            usersXmlDocument.LoadXml(response);
            var fault = usersXmlDocument.SelectSingleNode("//faultstring");
            if (fault != null)
            {
                _customLogger.Log("QUATETRO tracker -- Download Users fault: " + fault.InnerText, Category.Exception, Priority.High);
                return;
            }

            SaveUsers(usersXmlDocument);
            UpdateUserCollections();
        }

        public void SaveUsers(XmlDocument usersXmlDocument)
        {
            var users = XElement.Parse(usersXmlDocument.InnerXml);
            _customLogger.Log("QUATETRO tracker -- Download Users. Count: " + users.Descendants("Student").Count() + ", URL: " + _ws.Url, Category.Info, Priority.High);
            _dbUser.SaveToDB(users);
        }

        /// <summary>
        /// Both lists are refilled with the same users from the database.
        /// </summary>
        public void UpdateUserCollections()
        {
            var users = _dbUser.GetUsersFromDB();
            _userList.Clear();
            _manageUserList.Clear();
            foreach (var user in users)
            {
                _userList.Add(user);
                _manageUserList.Add(user);
            }
        }
    }
}
