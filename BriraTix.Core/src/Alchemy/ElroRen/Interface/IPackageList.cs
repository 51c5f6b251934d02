/*
 * Fills a package list from an XML element and its source path.
 */
using System.Xml.Linq;

namespace BriraTix.Core.Interface
{
    public interface IPackageList
    {
        void loadPackagesFromXML(XElement packageFile, string xmlPath);
    }
}
