using System;
using System.Xml;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Reads quatetro_specific.xml before the configuration service exists, during start-up.
    /// </summary>
    public class GetQuatetroSpecific
    {
        private readonly ICustomLogger _customLogger;
        private XmlDocument _document = new XmlDocument();

        public GetQuatetroSpecific(ICustomLogger customLogger)
        {
            _customLogger = customLogger;
        }

        /// <summary>
        /// A file that cannot be read is logged and leaves the document empty.
        /// </summary>
        public void LoadQuatetroSpecific(string path)
        {
            var document = new XmlDocument();
            try
            {
                document.Load(path);
            }
            catch (Exception ex)
            {
                _customLogger?.LogException(ex);
            }

            _document = document;
        }

        /// <summary>
        /// The text of the first node the XPath finds, or an empty string.
        /// </summary>
        public string GetConfigValue(string xpath)
        {
            try
            {
                return _document.SelectSingleNode(xpath)?.FirstChild?.Value ?? string.Empty;
            }
            catch (System.Xml.XPath.XPathException ex)
            {
                _customLogger?.LogException(ex);
                return string.Empty;
            }
        }
    }
}
