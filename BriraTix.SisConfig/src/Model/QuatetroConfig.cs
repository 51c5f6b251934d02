/*
 * Keeps one XML settings file in memory and reads or writes its values by XPath expression. Reads
 * return an empty string when a node is missing or the lookup fails. Each write changes the
 * in-memory document and then saves the whole file to the path given at construction. When the
 * target node is missing, writes fall back to AddNodeIfNotAvailable. List values are stored as
 * child elements and read back as one comma-joined string.
 */
using BriraTix.Core.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;

namespace BriraTix.SisConfig.Model
{
    public class QuatetroConfig : IQuatetroConfig
    {
        #region Property Members
        /// <summary>
        /// Loaded once in the constructor; every lookup and save goes through it, so each Save
        /// writes this in-memory copy over the whole file.
        /// </summary>
        public XmlDocument doc { get; set; }
        public string xmlFileName { get; set; }
        public string DBConnectionString_OS { get; set; }
        public bool IsConnectedToInternet { get; set; }
        public string IsRestart { get; set; }
        public bool SuppressUpdate { get; set; }
        public bool BlackboxWillTriggerRestart { get; set; }
        /// <summary>
        /// Backed directly by the XML: each read runs the XPath again, and each set writes to disk
        /// through UpdateConfigValue, creating a locale element under startup if none exists.
        /// </summary>
        public string StartupLocale
        {
            get
            {
                return getConfigValue(@"//startup//locale");
            }
            set
            {
                UpdateConfigValue(@"//startup//locale", value);
            }
        }
        #endregion

        private readonly ICustomLogger _customLogger;

        public QuatetroConfig(string xmlfile, ICustomLogger icl)
        {
            _customLogger = icl;
            doc = new XmlDocument();
            // Any load failure, such as a missing file or malformed XML, shows the message and
            // closes the main window; doc then stays empty, so later reads return empty strings.
            try
            {
                xmlFileName = xmlfile;
                doc.Load(xmlFileName);
            }
            catch (Exception)
            {
                var res = MessageBox.Show(
                    "QUATETRO will need to close. Quatetro config file not found. Possibly the registry is not setup correctly.",
                    "Critical Error", MessageBoxButton.OK, MessageBoxImage.Error);

                if (res == MessageBoxResult.OK)
                {
                    Application.Current.MainWindow.Close();
                }
            }
        }

        /// <summary>
        /// Returns the value of the node's first child, so for &lt;locale&gt;en-US&lt;/locale&gt;
        /// it yields "en-US"; a missing node, a node with no children or an XPath error (logged)
        /// gives an empty string.
        /// </summary>
        public string getConfigValue(string strToFind)
        {
            try
            {
                XmlNode node = doc.SelectSingleNode(strToFind);

                var configNode = doc.SelectSingleNode(strToFind);
                if (configNode != null)
                {
                    return node?.FirstChild != null ? configNode.FirstChild.Value : string.Empty;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Handles three cases: a node with a first child has that child's value replaced, a node
        /// without children gets its InnerText set, and a missing node is created. Every branch
        /// saves the file at once; unlike the readers, errors are logged and rethrown.
        /// </summary>
        public bool UpdateConfigValue(string strToFind, string strValue)
        {
            try
            {
                if (doc.SelectSingleNode(strToFind)?.FirstChild != null)
                {
                    XmlNode node = doc.SelectSingleNode(strToFind);
                    if (node != null)
                    {
                        node.FirstChild.Value = strValue;
                    }
                    doc.Save(xmlFileName);
                    return true;
                }
                else if (doc.SelectSingleNode(strToFind) != null)
                {
                    XmlNode node = doc.SelectSingleNode(strToFind);
                    if (node != null)
                    {
                        node.InnerText = strValue;
                    }
                    doc.Save(xmlFileName);
                    return true;
                }
                else
                {
                    return AddNodeIfNotAvailable(strToFind, strValue);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Replaces a node's content with one element per list entry, e.g. [a, b] with name option
        /// gives &lt;option&gt;a&lt;/option&gt;&lt;option&gt;b&lt;/option&gt;. A missing node is
        /// first created empty and looked up again before the recursive call, so the recursion runs
        /// only if the new node is reachable by the same XPath.
        /// </summary>
        public bool UpdateConfigValueWithChildren(string strToFind, List<string> strValues, string childElementName)
        {
            try
            {
                XmlNode nodeToFind = doc.SelectSingleNode(strToFind);
                // RemoveAll drops the node's attributes as well as its children.
                if (nodeToFind != null)
                {
                    // Clear existing child nodes
                    nodeToFind.RemoveAll();

                    // Add new child nodes based on the list of string values
                    foreach (string value in strValues)
                    {
                        XmlElement childElement = doc.CreateElement(childElementName);
                        childElement.InnerText = value;
                        nodeToFind.AppendChild(childElement);
                    }

                    // Save the document
                    doc.Save(xmlFileName);

                    return true;
                }
                else
                {
                    // Node not found, create new node along with child nodes
                    return AddNodeIfNotAvailable(strToFind, string.Empty) && doc.SelectSingleNode(strToFind) != null
                        && UpdateConfigValueWithChildren(strToFind, strValues, childElementName);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Stores a comma-separated string as option elements, e.g. "x,y" becomes
        /// &lt;option&gt;x&lt;/option&gt;&lt;option&gt;y&lt;/option&gt;. An existing child is
        /// emptied and refilled; otherwise a new child is appended under strToFind. Returns false
        /// without saving when strToFind is not found.
        /// </summary>
        public bool AddNewNode(string strToFind, string strChildNodeName, string strValues)
        {
            try
            {
                // The double slash matches the child at any depth below strToFind, not only as a
                // direct child.
                string concatenatedString = strToFind + "//" + strChildNodeName;
                if (doc.SelectSingleNode(concatenatedString) != null)
                {
                    if (doc.SelectSingleNode(concatenatedString) is XmlElement node)
                    {
                        // Clearing InnerText removes the old option elements before the new ones
                        // are added.
                        node.InnerText = "";

                        foreach (string value in strValues.Split(','))
                        {
                            XmlElement option = doc.CreateElement("option");
                            option.InnerText = value;
                            node.AppendChild(option);
                        }
                    }
                    doc.Save(xmlFileName);
                    return true;
                }
                else if (doc.SelectSingleNode(strToFind) != null)
                {
                    XmlElement node = doc.SelectSingleNode(strToFind) as XmlElement;
                    XmlElement option = doc.CreateElement(strChildNodeName);
                    if (node == null)
                    {
                    }
                    else
                    {
                        node.AppendChild(option);
                    }

                    foreach (string value in strValues.Split(','))
                    {
                        XmlElement subOption = doc.CreateElement("option");
                        subOption.InnerText = value;
                        option.AppendChild(subOption);
                    }

                    doc.Save(xmlFileName);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reverses the option format by joining the non-empty text of each child, in document
        /// order, with commas:
        /// &lt;option&gt;a&lt;/option&gt;&lt;option/&gt;&lt;option&gt;b&lt;/option&gt; gives "a,b".
        /// </summary>
        public string GetConfigValueOfChildNodes(string strToFind)
        {
            try
            {
                string value = string.Empty;
                if (doc.SelectSingleNode(strToFind) != null)
                {
                    XmlNode node = doc.SelectSingleNode(strToFind);
                    if (node != null)
                    {
                        foreach (XmlNode childNode in node)
                        {
                            if (!string.IsNullOrEmpty(childNode.FirstChild?.Value))
                            {
                                if (string.IsNullOrEmpty(value))
                                {
                                    value = childNode.FirstChild.Value;
                                }
                                else
                                {
                                    value = value + "," + childNode.FirstChild.Value;
                                }
                            }
                        }
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The path is split on '/' characters. The first segment is searched anywhere in the
        /// document as the parent, and the last becomes the new child, so //startup//locale adds
        /// &lt;locale&gt; under the first startup element and middle segments are ignored. If the
        /// node already exists, nothing changes and the method still returns true.
        /// </summary>
        public bool AddNodeIfNotAvailable(string strToFind, string strValues)
        {
            try
            {
                if (doc.SelectSingleNode(strToFind) == null)
                {
                    char[] delimiters = "//".ToCharArray();
                    string[] nodeToFind = strToFind.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                    XmlElement parentNode = doc.SelectSingleNode("//" + nodeToFind[0]) as XmlElement;
                    XmlElement childNode = doc.CreateElement(nodeToFind[^1]);
                    childNode.InnerText = strValues;
                    if (parentNode != null)
                    {
                        parentNode.AppendChild(childNode);
                    }

                    doc.Save(xmlFileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return false;
            }
        }
    }
}
