using System.Xml.Linq;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Reads and writes the player's XML data files.
    /// </summary>
    public interface IXmlLinq
    {
        XDocument LoadXml(string path);
        void SaveXml(XElement node, string path);
        void SaveXml(XDocument doc, string path);
    }
}
