/*
 * Question definition read from XML attributes; graded must parse as an XML boolean (true, false,
 * 1 or 0).
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class Question
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("answer")]
        public string Answer { get; set; }

        [XmlAttribute("graded")]
        public bool Graded { get; set; }

        [XmlIgnore]
        public string Major => Id.Split(',')[0];

        /// <summary>
        /// Like Major, this splits Id on commas; Minor throws when Id has no comma.
        /// </summary>
        [XmlIgnore]
        public string Minor => Id.Split(',')[1];
    }
}
