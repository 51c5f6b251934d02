/*
 * Holds the Question list read from items under a Questions wrapper element.
 */
using System.Xml.Serialization;

namespace BriraTix.Reports.Model
{
    public class Assessment
    {
        [XmlArray("Questions"), XmlArrayItem("Question")]
        public Question[] Questions { get; set; }
    }
}
