/*
 * Merges an installed XML configuration into a newer template and saves the result.
 * MergeXmlConfigurationFiles loads both files and copies each current setting found two levels
 * under the root over the matching template element. It then applies three fixed rewrites (REST
 * URL, clicker type, auto sync) to that template document and writes it out as UTF-8, so settings
 * found only in the template survive. The methods that catch errors log the full message and stack
 * trace, then rethrow a plain Exception carrying only the message.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Alchemy.InstallShield.Helper
{
    public class XmlMerge
    {
        public void SaveXmlConfigurationFile(XmlDocument mergedXmlDocument, string saveFilePath)
        {
            try
            {
                var writer = new XmlTextWriter(saveFilePath, Encoding.UTF8);

                mergedXmlDocument.Save(writer);
                writer.Close();
            }
            catch (Exception exception)
            {
                EventLogging.LogException($"SaveXmlConfigurationFile - Failed to Save Configuration File.  Save File Path {saveFilePath}" + Environment.NewLine + Environment.NewLine +
                                          "Exception Message:" + Environment.NewLine + exception.Message + Environment.NewLine + Environment.NewLine +
                                          "StackTrace:" + Environment.NewLine + exception.StackTrace);
                // Rethrowing a new Exception keeps only the message, so the original stack trace
                // survives only in the event log entry above.
                throw new Exception(exception.Message);
            }
        }

        public XmlDocument MergeElements(XmlDocument currentXmlDocument, XmlDocument templateXmlDocument)
        {
            try
            {
                if (currentXmlDocument.DocumentElement != null)
                {
                    // Only grandchildren of the root are merged, e.g.
                    // <quatetro><webservices><url>, and anything deeper is carried along by the
                    // deep copy. ChildNodes enumerates as object, hence the cast below.
                    foreach (var parent in currentXmlDocument.DocumentElement.ChildNodes)
                    {
                        foreach (XmlNode node in ((XmlNode)parent).ChildNodes)
                        {
                            var templateElements = templateXmlDocument.GetElementsByTagName(node.Name);

                            foreach (XmlNode element in templateElements)
                            {
                                if (node.ParentNode != null && (element.ParentNode != null && (node.ParentNode.Name.Equals(element.ParentNode.Name))))
                                {
                                    // ImportNode deep-copies the node into the template's
                                    // document, which ReplaceChild requires; the current document
                                    // is left unchanged.
                                    element.ParentNode.ReplaceChild(templateXmlDocument.ImportNode(node, true), element);

                                    // GetElementsByTagName returns a live list that the
                                    // replacement changes, so enumeration must stop here; only the
                                    // first match with a same-named parent is replaced.
                                    break; // do not remove, updates parent
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EventLogging.LogException("MergeElements - Failed to merge elements." + Environment.NewLine + Environment.NewLine +
                                          "Exception Message:" + Environment.NewLine + exception.Message + Environment.NewLine + Environment.NewLine +
                                          "StackTrace:" + Environment.NewLine + exception.StackTrace);
                throw new Exception(exception.Message);
            }

            // Returns the template document, now changed in place, as the merged result.
            return templateXmlDocument;
        }

        /// <summary>
        /// SelectSingleNode returns the first match of an XPath expression, or null when nothing
        /// matches; the ref parameter is never reassigned.
        /// </summary>
        public XmlNode GetXmlNode(string nodeName, ref XmlDocument mergedXmlDocument)
        {
            try
            {
                return mergedXmlDocument.SelectSingleNode(nodeName);
            }
            catch (Exception exception)
            {
                EventLogging.LogException("GetXmlNode - Failed to get XML node." + Environment.NewLine + Environment.NewLine +
                                          "Exception Message:" + Environment.NewLine + exception.Message + Environment.NewLine + Environment.NewLine +
                                          "StackTrace:" + Environment.NewLine + exception.StackTrace);
                throw new Exception(exception.Message);
            }
        }

        public string CreateRestServiceText(string webServiceText, string restServiceText)
        {
            var restUrl = string.Empty;
            var restServiceRegex = new Regex(@".+?(?=plugins)");

            if (string.IsNullOrWhiteSpace(restServiceText) || !webServiceText.StartsWith(restServiceText))
            {
                restUrl = restServiceRegex.Match(webServiceText).Value;
            }

            return restUrl;
        }

        public XmlDocument UpdateRestService(XmlDocument mergedXmlDocument)
        {
            var webServiceNode = GetXmlNode("//quatetro/webservices/url", ref mergedXmlDocument);
            var restServiceNode = GetXmlNode("//quatetro/webservices/rest_url", ref mergedXmlDocument);
            var restServiceText = CreateRestServiceText(webServiceNode.InnerText, restServiceNode.InnerText);

            if (!string.IsNullOrWhiteSpace(restServiceText))
            {
                restServiceNode.InnerText = restServiceText;
            }

            return mergedXmlDocument;
        }

        /// <summary>
        /// Like the other Update methods, this edits the document in place and returns the same
        /// instance.
        /// </summary>
        public XmlDocument UpdateRemoteType(XmlDocument mergedXmlDocument)
        {
            var remoteTypeNode = GetXmlNode("//quatetro/training_module/clicker_type", ref mergedXmlDocument);

            if (string.Equals(remoteTypeNode.InnerText, "12", StringComparison.InvariantCultureIgnoreCase))
            {
                remoteTypeNode.InnerText = "14";
            }

            return mergedXmlDocument;
        }
    public XmlDocument UpdateAutoSync(XmlDocument mergedXmlDocument)
    {
        var autoSyncNode = GetXmlNode("//quatetro/startup/auto_sync_required", ref mergedXmlDocument);

        // The comparison ignores case, so "No" or "NO" also become "yes"; any other value is kept.
        if (string.Equals(autoSyncNode.InnerText, "no", StringComparison.InvariantCultureIgnoreCase))
        {
            autoSyncNode.InnerText = "yes";
        }

        return mergedXmlDocument;
    }

    /// <summary>
    /// Order matters: the rewrites run on the merged template so they see values carried over from
    /// the current file, and saving comes last. Failures inside the helpers are logged there and
    /// again here, which produces more than one event log entry.
    /// </summary>
    public void MergeXmlConfigurationFiles(string currentFilePath, string templateFilePath, string saveFilePath)
        {
            var currentXmlDocument = new XmlDocument();
            var templateXmlDocument = new XmlDocument();

            try
            {
                currentXmlDocument.Load(currentFilePath);
                templateXmlDocument.Load(templateFilePath);

                var mergedXmlDocument = MergeElements(currentXmlDocument, templateXmlDocument);

                mergedXmlDocument = UpdateRestService(mergedXmlDocument);
                mergedXmlDocument = UpdateRemoteType(mergedXmlDocument);
                mergedXmlDocument = UpdateAutoSync(mergedXmlDocument);

                SaveXmlConfigurationFile(mergedXmlDocument, saveFilePath);
            }
            catch (Exception exception)
            {
                EventLogging.LogException($"Failed to Merge Configuration Files. " +
                                          $"Current File Path: {currentFilePath}  Template File Path: {templateFilePath} Save File Path {saveFilePath}" + Environment.NewLine + Environment.NewLine +
                                          "Exception Message:" + Environment.NewLine + exception.Message + Environment.NewLine + Environment.NewLine +
                                          "StackTrace:" + Environment.NewLine + exception.StackTrace);
                throw new Exception(exception.Message);
            }
        }
    }
}
