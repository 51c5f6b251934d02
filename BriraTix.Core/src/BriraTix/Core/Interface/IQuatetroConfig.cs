/*
 * Declares the stored settings as properties, plus reads and writes keyed by a string path. The
 * reads return strings and the writes return bool. IsRestart and StartupLocale are strings, while
 * the other flags are bool.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The player's configuration file (quatetro_specific.xml): values are read and written by XPath.
    /// </summary>
    public interface IQuatetroConfig
    {
        string xmlFileName { get; set; }
        string DBConnectionString_OS { get; set; }
        bool IsConnectedToInternet { get; set; }
        string IsRestart { get; set; }
        bool SuppressUpdate { get; set; }
        bool BlackboxWillTriggerRestart { get; set; }
        string StartupLocale { get; set; }
        string getConfigValue(string strToFind);
        bool UpdateConfigValue(string strToFind, string strValue);
        /// <summary>
        /// Takes a list of values and one child element name, where UpdateConfigValue takes a
        /// single value.
        /// </summary>
        bool UpdateConfigValueWithChildren(string strToFind, List<string> strValues, string childElementName);
        bool AddNewNode(string strToFind, string strChildNodeName, string strValues);
        string GetConfigValueOfChildNodes(string strToFind);
    }
}
