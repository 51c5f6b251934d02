/*
 * Reads and writes XML files on disk, storing them as encrypted text when the PII encryption
 * feature flag is on. Loading first tries to decrypt and parse the file, then falls back to
 * loading it as plain XML, so unencrypted files still open under the flag. Load failures are
 * logged and return null, while save errors reach the caller.
 */
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using System;
using System.IO;
using System.Xml.Linq;

namespace BriraTix.XmlLinq.Model
{
    public class XmlLinqIO : IXmlLinq
    {
        private readonly ICustomLogger _logger;
        private readonly IDataEncryptionService _dataEncryptionService;

        public XmlLinqIO(ICustomLogger logger, IDataEncryptionService dataEncryptionService)
        {
            this._logger = logger;
            this._dataEncryptionService = dataEncryptionService;
        }

        public XDocument? LoadXml(string path)
        {
            try
            {
                // A missing file returns null without logging anything.
                if (!File.Exists(path)) return null;
                if (FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
                {
                    var rawdata = File.ReadAllText(path);
                    try
                    {
                        // Any failure to decrypt or to parse the decrypted text falls through to
                        // loading the file again as plain XML.
                        return XDocument.Parse(_dataEncryptionService.DecryptString(rawdata));
                    }
                    catch
                    {
                        // NO OP. Data may be plain text. Carry on
                    }
                }

                // Reached when the flag is off or decryption failed; errors here are logged and
                // give null.
                return XDocument.Load(path);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Under the flag the element's XML text is encrypted whole and written as one string;
        /// otherwise it is saved as ordinary XML.
        /// </summary>
        public void SaveXml(XElement node, string path)
        {
            if (FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption))
            {
                var rawdata = node.ToString();
                var encdata = _dataEncryptionService.EncryptString(rawdata);
                File.WriteAllText(path, encdata);
            }
            else
            {
                node.Save(path);
            }
        }

        public void SaveXml(XDocument doc, string path)
        {
            // Only the root element is passed on, so both overloads share one write path.
            SaveXml(doc.Root, path);
        }
    }
}
