/*
 * Facilitator name parts, each read from its own child element.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class Facilitator
    {
        [XmlElement("FirstName")]
        public string FirstName { get; set; }

        [XmlElement("LastName")]
        public string LastName { get; set; }
    }
}
